/*
 * A shop grid of facility items for the farm. Start fills datasources with item IDs before
 * configuring a two-column vertical GridView. The grid's data-source callbacks map each grid index
 * to datasources[idx] and fill recycled or new cells from static item data. A click is accepted
 * only while isShown is true; it checks that the player can afford the item, stores its ID in
 * FarmGrowablePlaceholder, switches the game mode to growing and dismisses. isShown is set when
 * the fade-in completes and cleared as soon as dismiss starts.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class FarmShopHUD : HUD, IGridViewDataSourceDelegate, IGridViewDelegate
{
    private GridView grid;
    private Button btnClose;
    private bool isShown = false;
    private List<int> datasources = new List<int>();

    void Awake()
    {
        grid = ShortCut.GetComp<GridView>(transform, "Bg/Container/UI_GridView");
        btnClose = ShortCut.GetComp<Button>(transform, "Bg/Container/Title/BtnClose");
        base.Awake();
    }

    public override void Start()
    {
        base.Start();

        btnClose.onClick.AddListener(() => {
            McAppController.instance.SEManager.PlaySE("cancel");
            dismiss();
        });
        // InitData must run before InitGridView, because reloadData asks numberOfItems and builds
        // cells from datasources.
        InitData();
        InitGridView();
        InitLang();
    }

    private void InitLang()
    {
        ShortCut.GetComp<Text>(transform, "Bg/Container/Title/Text").text = LanguageMgr.getText("tutorial/grow/1");
    }

    void InitGridView()
    {
        grid.setDataSourceDelegate(this);
        grid.setGridViewDelegate(this);
        grid.setEdgeFadeing(false);
        grid.paddingSize = new Vector2(0, 0);
        grid.Direction = GridViewDirection.GridViewDirection_Vertical;
        grid.Column = 2;
        grid.EnableAutoScroll = true;
        grid.reloadData();
    }

    // 데이터 초기화.
    void InitData()
    {
        // Items that are not Facility objects always pass; a Facility passes only when IsStatic is
        // false, and the survivors are ordered by Order.
        datasources.AddRange(StaticDataManager.Instance.GetItemDatas((int)McDef.ItemType.Facility)
               .Where(item => { Facility f = item as Facility; return f == null || f.IsStatic == false; })
               .OrderBy(item => item.Order).Select(item => item.ID));
    }

    // GridView Cell의 Size 결정.
    public Vector2 gridViewDidCreateItemSize(GridView gridview)
    {
        return new Vector2(300, 160);
    }

    // GridView 생성 Delegate
    public GridViewItem gridViewDidCreateItem(GridView gridview, int idx)
    {
        UiFarmGridCell cell = (UiFarmGridCell)gridview.dequeGridItem();

        // With no cell to reuse, a new one is instantiated from the prefab.
        if (cell == null)
        {
            cell = Instantiate(Resources.Load<UiFarmGridCell>("Prefab/farmShopCell"));
        }

        if (idx < datasources.Count)
        {
            CropFoodData data = (CropFoodData)StaticDataManager.Instance.GetItemData(datasources[idx]);
            // Gems win when both costs are set: CostGem 5 and Cost 100 show a price of 5 gems.
            cell.SetCost((data.CostGem > 0 ? McDef.ItemType.kSpecialGems : McDef.ItemType.kSpecialMoney), (data.CostGem > 0 ? data.CostGem : data.Cost));
            cell.SetIcon(McUtils.GetItemSpriteName(datasources[idx]));
            cell.SetName(LanguageMgr.getText("common/item/" + data.ID).ToUpper());
            cell.SetReward(data.BuffAttribute.Money.min);

            float time = 0;
            // Total growth time is the sum of the first three Times entries, e.g. 60, 120 and 180
            // give 360, so Times needs at least three entries.
            for (int j = 0; j < 3; j++)
            {
                time += data.Times[j];
            }
            
            cell.SetTime(time);
        }

        return cell;
    }

    public void gridViewItemDidClick(GridView gridview, GridViewItem cell, int idx, Vector2 offset)
    {
        if (!isShown) return;
        if (idx >= datasources.Count) return;

        var data = StaticDataManager.Instance.GetItemData(datasources[idx]);
        // Here money wins when both costs are set, and an unaffordable item leaves the shop open;
        // no payment is made in this method.
        if (!PlayerDataManager.Instance.PlayerData.CheckPurchaseItem((data.Cost > 0 ? McDef.ItemType.kSpecialMoney : McDef.ItemType.kSpecialGems), (data.Cost > 0 ? data.Cost : data.CostGem))) return;
        FarmGrowablePlaceholder.selectedGrowableId = datasources[idx];        
        GameWorld.Instance.CurGameMode = GameWorld.GameMode.kGameModeGrowFarm;

        dismiss();
    }

    public void gridViewItemDidLongPress(GridView gridview, GridViewItem cell, int idx)
    {
        
    }

    public void gridViewDidUpdateCell(GridView gridview, GridViewItem cell, int idx, Vector2 offset)
    {
        
    }

    public int numberOfItems(GridView gridveiew)
    {
        return datasources.Count;
    }

    public override void show()
    {
        gameObject.SetActive(true);
        canvasGroup.alpha = 0f;
        canvasGroup.DOFade(1f, 0.3f).SetEase(Ease.InSine).OnComplete(() => {
            showCallBack();
            isShown = true;
        });
    }

    public override void dismiss()
    {
        // Clearing the flag before the fade makes clicks during the fade-out ignored.
        isShown = false;
        canvasGroup.DOFade(0f, 0.3f).SetEase(Ease.OutSine).OnComplete(hideCallBack);
    }
    private void Update()
    {

    }

    public static bool PaintPlant(int id)
    {
        ItemData data = StaticDataManager.Instance.GetItemData(id);

        // PaintPlant returns false only when the item is unaffordable; if Plant fails it still
        // returns true, with nothing paid or logged.
        if (!PlayerDataManager.Instance.PlayerData.CheckPurchaseItem((data.Cost > 0 ? McDef.ItemType.kSpecialMoney : McDef.ItemType.kSpecialGems), (data.Cost > 0 ? data.Cost : data.CostGem)))            
        {
            return false;
        }
        if (FarmGrowablePlaceholder.Plant(data.ID))
        {
            PlayerDataManager.Instance.PlayerData.Pay((data.Cost > 0 ? McDef.ItemType.kSpecialMoney : McDef.ItemType.kSpecialGems), (data.Cost > 0 ? data.Cost : data.CostGem));
            AchievementController.Instance.DoAcheivement((int)AchievementController.AchievementCatagory.kAchCatagoryBuyingFacility
                                                       , 0
                                                       , new object[] { data.ID, (float)1 });

            Donku.Quest.Controller.QuestManager.Instance.checkQuestCondition((int)DonkuQuestCatagory.BuyFacility, PlayerDataManager.Instance.PlayerData.CurrentPet.UID, data.ID);

            AnalyticsManager.Log("PLAYER_BUY_ITEM", data.ID.ToString());
            AnalyticsManager.LogAC("PLAYER_BUY_ITEM", data.ID.ToString());
        }

        return true;
    }
}
