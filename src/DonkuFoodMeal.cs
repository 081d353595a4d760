/*
 * Slides a food list open and closed. show() rebuilds the list from the inventory, sizes the panel
 * and grid for up to five rows, and tweens the height open. hide() tweens the height to zero and
 * then deactivates the panel. The class acts as the GridView's data source and delegate, so the
 * grid reads dataSources for counts and cells and routes clicks back to OnClickFoodEvent. Item ID
 * 76 follows a rule opposite to the other items: a Baby pet can use only 76, and other pets can
 * use anything except 76.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;

public class DonkuFoodMeal : DonkuSubLayer
    , IToggleableLayer
    , IGridViewDataSourceDelegate
    , IGridViewDelegate
{
    /// <summary>
    /// Height of one list row, used for both cell size and panel sizing.
    /// </summary>
    private const float GRID_VIEW_H = 90;

    GridView gridview;
    /// <summary>
    /// Becomes show or hidden only when the matching tween completes; Toggle reads it to choose the
    /// direction.
    /// </summary>
    DonkuUIDef.ShowingState curShowingState;

    List<KeyValuePair<ItemData, ItemInstance>> dataSources = new List<KeyValuePair<ItemData, ItemInstance>>();

    public OnClickFood OnClickFoodEvent;

    void Awake()
    {
        gridview = this.GetComp<GridView>("UI_GridView");
        base.Awake();
        // Collapses the panel at load so it starts hidden.
        hide();
    }

    public override void onSceneLoaded(Dictionary<string, object> data)
    {
    }

    void Start()
    {
        gridview.setDataSourceDelegate(this);
        gridview.setGridViewDelegate(this);
        gridview.setEdgeFadeing(false);
        gridview.paddingSize = new Vector2(0, 15f);
        gridview.Direction = GridViewDirection.GridViewDirection_Vertical;
        // Makes the grid a single-column vertical list.
        gridview.Column = 1;
        gridview.EnableAutoScroll = true;
        gridview.reloadData();
    }

    void Update()
    {

    }

    // Quick way for binding Button.OnClick to it
    public void Toggle()
    {
        if (curShowingState == DonkuUIDef.ShowingState.show)
        {
            hide();
        }
        else
        {
            show();
        }
    }

    public void show()
    {
        this.gameObject.SetActive(true);
        reload();
        // Three items give a 505 panel height and a 305 grid height. Seven items are capped at
        // five rows, giving 685.
        float newSize = 220 + Mathf.Min(dataSources.Count, 5) * GRID_VIEW_H + 15;
        gridview.setViewSize(new Vector2(rectTransform.rect.size.x - 20, newSize - 200));
        gridview.reloadData();        

        // Data and sizes refresh even when the panel is already open; only the opening tween is
        // skipped.
        if (curShowingState == DonkuUIDef.ShowingState.showing || curShowingState == DonkuUIDef.ShowingState.show)
        {
            return;
        }

        rectTransform.DOSizeDelta(new Vector2(rectTransform.rect.size.x, newSize), 0.3f)
            .OnComplete(()=> 
                {
                    // Until this runs, Toggle during the 0.3 s opening still calls show again.
                    this.curShowingState = DonkuUIDef.ShowingState.show;
                }
            );
    }


    void reload()
    {
        this.dataSources.Clear();
        IEnumerable<KeyValuePair<ItemData, ItemInstance>> data = PlayerInventory.Instance.GetAllItems(1);

        foreach(KeyValuePair<ItemData, ItemInstance> item in data )
        {
            // Pets that are not Baby do not list item 76 at all.
            if (item.Key.ID == 76 && PlayerDataManager.Instance.PlayerData.CurrentPet.growthState != McPetDef.McPetGrowthState.Baby)
                continue;

            this.dataSources.Add(item);
        }

        // The list shows the inventory order reversed.
        dataSources.Reverse();
    }

    // Quick way for binding Button.OnClick to it    
    public void hide()
    {

        // hide does not check the current state and deactivates the object after the tween ends.
        rectTransform.DOSizeDelta(new Vector2(rectTransform.rect.size.x, 0), 0.3f).SetEase(Ease.InExpo).OnComplete(
            () =>
            {
                this.curShowingState = DonkuUIDef.ShowingState.hidden;
                this.gameObject.SetActive(false);
            } );
    }

    public int numberOfItems(GridView gridveiew)
    {
        return dataSources.Count;
    }

    public void gridViewItemDidLongPress(GridView gridview, GridViewItem cell, int idx)
    {

    }

    public void gridViewItemDidClick(GridView gridview, GridViewItem cell, int idx, Vector2 offset)
    {

        // Clicks follow the same enable rule that gridViewDidCreateItem uses. OnClickFoodEvent
        // must be assigned before an allowed click arrives.
        if (PlayerDataManager.Instance.PlayerData.CurrentPet.growthState == McPetDef.McPetGrowthState.Baby)
        {
            if (dataSources[idx].Key.ID == 76)
            {
                OnClickFoodEvent(dataSources[idx].Value);
            }
        }
        else
        {
            if (dataSources[idx].Key.ID != 76)
                OnClickFoodEvent(dataSources[idx].Value);
        }
    }

    public void gridViewDidUpdateCell(GridView gridview, GridViewItem cell, int idx, Vector2 offset)
    {

    }

    public Vector2 gridViewDidCreateItemSize(GridView gridview)
    {
        return new Vector2(gridview.getViewSize().x, GRID_VIEW_H);
    }

    public GridViewItem gridViewDidCreateItem(GridView gridview, int idx)
    {
        // A cell dequeued from the grid is reused; otherwise the prefab is loaded and
        // instantiated.
        var cell = (DonkuFoodMealGridViewItem)gridview.dequeGridItem();
        if (cell == null)
        {
            cell = (DonkuFoodMealGridViewItem)Resources.Load("Prefab/Layer/MainGame/DonkuFoodGridItem",typeof(DonkuFoodMealGridViewItem));
            cell = GameObject.Instantiate(cell);
        }
        
        // An index past the list returns the cell without configuring it.
        if (idx < dataSources.Count)
        {
            cell.setItem(dataSources[idx].Key.ReferenceId, dataSources[idx].Value.quantity);
            // Item 76 shows no quantity text.
            cell.SetActiveCount( dataSources[idx].Key.ID != 76);
            if (PlayerDataManager.Instance.PlayerData.CurrentPet.growthState == McPetDef.McPetGrowthState.Baby)
            {
                cell.SetEnable(dataSources[idx].Key.ID == 76);
            }
            else
            {
                cell.SetEnable(dataSources[idx].Key.ID != 76);
            }
        }

        return cell;
    }
}

public class DonkuFoodMealGridViewItem : GridViewItem
{
    Image imgIcon;
    Text txt;

    void Awake()
    {
        base.Awake();
        this.imgIcon = this.GetComponent<Image>();
        this.txt = this.GetComp<Text>("Text");
    }

    void Start()
    {

    }

    void Update()
    {

    }

    public void setItem(int itemid, int count)
    {
        // The sprite name is the reference ID padded to three digits, so 7 becomes "f007"; a copy
        // of that sprite is then assigned.
        var sp = CCSpriteController.Instance.getSpriteByName(string.Format("f{0:000}", itemid));
        this.imgIcon.sprite = Instantiate(sp);
        this.txt.text = count.ToString(); 
    }

    /// <summary>
    /// Only changes the tint; clicks are filtered separately in gridViewItemDidClick.
    /// </summary>
    public void SetEnable(bool active)
    {
        if (active)
        {
            this.imgIcon.color = Color.white;
        }
        else
        {
            this.imgIcon.color = Color.gray;
        }
    }

    public void SetActiveCount(bool active)
    {
        this.txt.gameObject.SetActive(active);
    }
}
