/*
 * Drives the mini-game ranking scene. On Start it finds its child components by path and skins the
 * background and title art for the rank type held by the UIminiRankingMgr singleton. It then fills
 * the player's own row and binds itself as data source and delegate of a one-column GridView. The
 * grid gets its row count from numberOfItems and each row from gridViewDidCreateItem, which reuses
 * a dequeued item or instantiates the RankGridItem prefab and fills it from the manager's list by
 * index. The back button calls backScene, and OnDestroy clears the manager's list.
 */
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;

public class UIminiRanking : FENSALIXScene, IGridViewDataSourceDelegate, IGridViewDelegate
{
    GridView grid;

    private Image imgBg;
    private Image imgMusicBarTop;
    private Image imgMusicBarMid;
    private Image[] imgTitlePart = new Image[4];
    private UICustomButtonBase btnBack;

    private Text txtTitle;

    private UIminiRankingItemCommon playerView;

    void Start()
    {
        grid = ShortCut.GetComp<GridView>(transform, "UI_GridView");
        imgBg = ShortCut.GetComp<Image>(transform, "BG");
        imgMusicBarTop = ShortCut.GetComp<Image>(transform, "BG/MusicBarTop");
        imgMusicBarMid = ShortCut.GetComp<Image>(transform, "BG/MusicBarMid");

        btnBack = ShortCut.GetComp<UICustomButtonBase>(transform, "backBtn");
        txtTitle = ShortCut.GetComp<Text>(transform, "Title/txtRanking");

        // Children partsL1 to partsL4 fill imgTitlePart[0] to [3], matching the array length of 4.
        for (int i = 0; i < 4; i++)
        {
            imgTitlePart[i] = ShortCut.GetComp<Image>(transform, "Title/partsL" + (i + 1));
        }

        playerView = ShortCut.GetComp<UIminiRankingItemCommon>(transform, "PlayerRank");

        // The lambda passes btnBack so OnClickButton can tell which button fired.
        btnBack.SetOnClickCallback(() => OnClickButton(btnBack));

        InitView();
        InitGridView();

        InitLang();
    }

    private void InitLang()
    {
        txtTitle.text = LanguageMgr.getText("common/mini_game/ranking");
    }

    private void OnClickButton(UICustomButtonBase btn)
    {
        if (btn == btnBack)
        {
            Debug.Log("On Click Back");
            SceneManager.Instance.backScene();
        }
    }

    private void InitView()
    {
        // MUSIC shows the bars over a tiled music background, and TENNIS hides them over a simple
        // tennis background. Any other type, such as TOTAL, only logs, yet the player row and
        // title parts below are still set up.
        if (UIminiRankingMgr.instance.rankType == UIminiRankingMgr.RankType.MUSIC)
        {
            imgMusicBarTop.gameObject.SetActive(true);
            imgMusicBarMid.gameObject.SetActive(true);

            imgBg.type = Image.Type.Tiled;
            imgBg.sprite = Resources.Load<Sprite>("UI/UI07_music/ui_ranking_bg");
        }
        else if (UIminiRankingMgr.instance.rankType == UIminiRankingMgr.RankType.TENNIS)
        {
            imgMusicBarTop.gameObject.SetActive(false);
            imgMusicBarMid.gameObject.SetActive(false);
            imgBg.type = Image.Type.Simple;
            imgBg.sprite = Resources.Load<Sprite>("UI/UI06_tennis/ui_tennis_bg");
        }
        else
        {
            Debug.LogError("UIminiRankingMgr rankType is " + UIminiRankingMgr.instance.rankType);
        }

        InitPlayerView();
        InitTitlePart();
    }

    private void InitPlayerView()
    {
        playerView.InitView();

        // Needs ReceivedRankingData to have run first, because playerData stays null until then.
        playerView.SetOrder(UIminiRankingMgr.instance.GetPlayerRankingData().ranking);
        playerView.SetPlayerName(UIminiRankingMgr.instance.GetPlayerRankingData().name);
        playerView.SetScore(UIminiRankingMgr.instance.GetPlayerRankingData().score);
    }

    private void InitTitlePart()
    {
        if (UIminiRankingMgr.instance.rankType == UIminiRankingMgr.RankType.MUSIC)
        {
            SetTitlePartInfo(0, "UI/UI07_music/ui_music_3", new Vector3(-108.3f, 4.2f, 0), new Vector3(0, 0, 347.47f));
            SetTitlePartInfo(1, "UI/UI07_music/ui_music_11", new Vector3(97.4f, -6.1f, 0), new Vector3(0, 0, 6.4f),
                new Vector3(0.7f, 0.7f, 0.7f));
            SetTitlePartInfo(2, "UI/UI07_music/ui_music_7", new Vector3(135.6f, -13.3f, 0), new Vector3(0, 0, 7.8f),
                new Vector3(0.6f, 0.6f, 0.6f));
            SetTitlePartInfo(3, "UI/UI07_music/ui_music_15", new Vector3(176.2f, 14.4f, 0), new Vector3(0, 0, 19.2f),
                new Vector3(0.5f, 0.5f, 0.5f));
        }
        else
        {
            // Every type other than MUSIC, TOTAL included, gets the tennis title art at unit
            // scale.
            SetTitlePartInfo(0, "UI/UI06_tennis/ui_tennis_list_pic4", new Vector3(-118.8f, 4.2f, 0), new Vector3(0, 0, 0));
            SetTitlePartInfo(1, "UI/UI06_tennis/ui_tennis_list_pic1", new Vector3(97.4f, 8.6f, 0), new Vector3(0, 0, -6.4f));
            SetTitlePartInfo(2, "UI/UI06_tennis/ui_tennis_list_pic3", new Vector3(149.5f, 26.9f, 0), new Vector3(0, 0, 7.8f));
            SetTitlePartInfo(3, "UI/UI06_tennis/ui_tennis_list_pic2", new Vector3(179.3f, -4.9f, 0), new Vector3(0, 0, -14.6f));
        }
    }

    /// <summary>
    /// The default zero vector means no scale was given and becomes Vector3.one, so a zero scale
    /// cannot be asked for.
    /// </summary>
    private void SetTitlePartInfo(int idx, string assetPath, Vector3 pos, Vector3 rotate, Vector3 scale = new Vector3())
    {
        imgTitlePart[idx].sprite = Resources.Load<Sprite>(assetPath);
        // SetNativeSize resizes the rect to the new sprite before position, rotation and scale are
        // applied.
        imgTitlePart[idx].SetNativeSize();

        imgTitlePart[idx].rectTransform.anchoredPosition3D = pos;
        imgTitlePart[idx].rectTransform.localRotation =
            Quaternion.Euler(rotate);
        if (scale == new Vector3())
        {
            imgTitlePart[idx].rectTransform.localScale = Vector3.one;
        }
        else
        {
            imgTitlePart[idx].rectTransform.localScale = scale;
        }
    }

    private void InitGridView()
    {
        grid.setDataSourceDelegate(this);
        grid.setGridViewDelegate(this);
        grid.setEdgeFadeing(false);

        grid.paddingSize = new Vector2(0, 20);
        // One column with a padding of (0, 20); each row's size comes from
        // gridViewDidCreateItemSize.
        grid.Column = 1;

        // The delegates are set before reloadData so the grid has its data source when it reloads.
        grid.reloadData();
    }

    public void gridViewItemDidLongPress(GridView gridview, GridViewItem cell, int idx)
    {

    }

    public void gridViewItemDidClick(GridView gridview, GridViewItem cell, int idx, Vector2 offset)
    {

    }

    public void gridViewDidUpdateCell(GridView gridview, GridViewItem cell, int idx, Vector2 offset)
    {

    }

    public Vector2 gridViewDidCreateItemSize(GridView gridview)
    {
        return new Vector2(640, 165);
    }

    public GridViewItem gridViewDidCreateItem(GridView gridview, int idx)
    {
        // A recycled item keeps the skin from its first InitView, and only order, name, score and
        // icon are refreshed below. A null result means no item was free, so the prefab is
        // instantiated and skinned once.
        UIminiRankingItemCommon item = (UIminiRankingItemCommon)gridview.dequeGridItem();

        if (item == null)
        {
            item = Instantiate<UIminiRankingItemCommon>(Resources.Load<UIminiRankingItemCommon>("Prefab/Ranking/RankGridItem"));
            item.InitView();
        }

        // idx indexes the manager's list directly, so it must stay below the count from
        // numberOfItems.
        item.SetOrder(UIminiRankingMgr.instance.GetRankingData()[idx].ranking);
        item.SetPlayerName(UIminiRankingMgr.instance.GetRankingData()[idx].name);
        item.SetScore(UIminiRankingMgr.instance.GetRankingData()[idx].score);
        // Starts an icon download for the row and cancels any left running from the row's previous
        // use.
        item.SetFbIcon(UIminiRankingMgr.instance.GetRankingData()[idx].fbid);
        return item;
    }

    public int numberOfItems(GridView gridveiew)
    {
        return UIminiRankingMgr.instance.GetRankingData().Count;
    }

    // Update is called once per frame
    void Update()
    {
    
    }

    public override void onSceneLoaded(Dictionary<string, object> data)
    {
        
    }

    void OnDestroy()
    {
        // Only the list is cleared; playerData and rankType stay set on the singleton.
        UIminiRankingMgr.instance.Clear();
    }
}
