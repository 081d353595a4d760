/*
 * An emoji picker. Awake loads the emoji sprite atlas from an asset bundle and lists sprite names
 * as strings. Start moves the canvas to screen-space overlay and configures a four-column vertical
 * grid that reads from that list. A click passes a copy of the chosen sprite to onClickItemEvent
 * and dismisses, and OnDestroy clears the handler.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GalleryHUD : HUD, IGridViewDataSourceDelegate, IGridViewDelegate
{
    private GridView gridview;
    private Button btnClose;
    private List<string> datasources = new List<string>();
    public OnClickItemEvent onClickItemEvent;

    public override void Awake()
    {
        gridview = this.GetComp<GridView>("Bg/UI_GridView");
        btnClose = this.GetComp<Button>("Bg/BtnClose");
        Sprite[] sprites = AAssetBundleController.Instance.GetBundleAssets<Sprite>("images", "emoji");
        CCSpriteController.Instance.loadSpriteAltas(sprites);

        // Names run "1" to "45"; removing "19" leaves 44 entries.
        for (int i = 0; i < 45; i++)
        {
            datasources.Add(string.Empty + (i + 1));
        }
        datasources.Remove("19");
        btnClose.onClick.AddListener(() =>
        {
            dismiss();
        });

        base.Awake();
    }

    public override void Start()
    {
        base.Start();
        // This replaces the camera-space mode that base.Awake sets.
        canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        gridview.setDataSourceDelegate(this);
        gridview.setGridViewDelegate(this);
        gridview.setEdgeFadeing(false);
        gridview.paddingSize = new Vector2(0, 30);
        gridview.Direction = GridViewDirection.GridViewDirection_Vertical;
        gridview.Column = 4;
        gridview.EnableAutoScroll = true;
        gridview.reloadData();
    }

    private void Update()
    {

    }

    public Vector2 gridViewDidCreateItemSize(GridView gridview)
    {
        // Cells take a quarter of the view width and a sixth of its height, e.g. 800 by 1200 gives
        // 200 by 200.
        return new Vector2(gridview.getViewSize().x / 4, gridview.getViewSize().y / 6);
    }

    public GridViewItem gridViewDidCreateItem(GridView gridview, int idx)
    {
        EmojiGridViewItem cell = (EmojiGridViewItem)gridview.dequeGridItem();

        if (cell == null)
        {
            cell = Instantiate(Resources.Load<EmojiGridViewItem>("Prefab/EmojiGridViewItem"));
        }

        // Each cell gets its own instantiated copy of the sprite.
        cell.setImage(Instantiate(CCSpriteController.Instance.getSpriteByName(datasources[idx])));
        return cell;
    }

    public void gridViewItemDidClick(GridView gridview, GridViewItem cell, int idx, Vector2 offset)
    {
        // With no handler attached, a click neither reports nor dismisses.
        if (onClickItemEvent != null)
        {
            onClickItemEvent(Instantiate(CCSpriteController.Instance.getSpriteByName(datasources[idx])));
            dismiss();
        }
    }

    public void gridViewItemDidLongPress(GridView gridview, GridViewItem cell, int idx)
    {
    }

    public void gridViewDidUpdateCell(GridView gridview, GridViewItem cell, int idx, Vector2 offset)
    {
    }

    public void OnDestroy()
    {
        onClickItemEvent = null;
    }

    public int numberOfItems(GridView gridveiew)
    {
        return datasources.Count;
    }

    /// <summary>
    /// Receives the instantiated sprite copy chosen in the grid.
    /// </summary>
    public delegate void OnClickItemEvent(Sprite Sprite);
}
