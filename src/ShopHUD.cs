/*
 * Runs a shop panel that lists item IDs in a three-column grid, filtered by category toggles, and
 * buys the tapped item. The toggles, setData, Start and farm-extension events all lead into
 * updateDataSource. It rebuilds datasources, resizes the per-row itemInfoOnOff flags to match and
 * reloads the grid. The grid pulls rows through numberOfItems and gridViewDidCreateItem and
 * reports taps to gridViewItemDidClick, which checks funds, pays, applies the item by type and
 * then dismisses. Taps are ignored until the show fade has finished and isShown is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Donku.Quest.Controller;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ShopHUD : HUD, IGridViewDataSourceDelegate, IGridViewDelegate
{
	private GridView gridview;
	
	private Text txtTitle;
	private Button btnClose;

	private Image upArraw;
	private Image downArrow;
	private Toggle tgSeed;
	private Toggle tgFacility;
	private Toggle tgFood;

	private Vector2 _foodBtnScreenPos;

	private Camera uiCamera;

	/// <summary>
	/// Set only when the show fade completes and cleared at the start of dismiss, so taps during
	/// either fade do nothing.
	/// </summary>
	private bool isShown;
	
	private Text txtTitleFarm;
	private Text txtTitleFacility;
	private Text txtTitleDecor;

	private List<int> datasources = new List<int>();
	private ToggleGroup tgGroup;

	/// <summary>
	/// Units added to the inventory for each food purchase.
	/// </summary>
	private int EACH_SET_QANLITY = 5;

	/// <summary>
	/// Holds one flag per entry of datasources that says whether that row shows its info panel. It
	/// must be reallocated whenever datasources changes size, because gridViewDidCreateItem indexes
	/// it by row.
	/// </summary>
	private bool[] itemInfoOnOff;

	public override void Awake()
	{
		tgGroup = this.GetComp<ToggleGroup>("Bg/Container/Toggles");
		tgSeed = this.GetComp<Toggle>("Bg/Container/Toggles/TgFarm");
		tgFacility = this.GetComp<Toggle>("Bg/Container/Toggles/TgFacility");
		tgFood = this.GetComp<Toggle>("Bg/Container/Toggles/TgDecor");
		
		txtTitleFarm = this.GetComp<Text>("Bg/Container/Toggles/TgFarm/Label");
		txtTitleFacility = this.GetComp<Text>("Bg/Container/Toggles/TgFacility/Label");
		txtTitleDecor = this.GetComp<Text>("Bg/Container/Toggles/TgDecor/Label");
		
		// Each listener acts only when its toggle turns on. The toggle switched off by the same
		// change is ignored, so one tab change gives one reload.
		tgSeed.onValueChanged.AddListener((arg0 =>
		{
			if(arg0)
				updateDataSource(McDef.Category.Farm);
		}));
		
		tgFacility.onValueChanged.AddListener((arg0 =>
		{
			if(arg0)
				updateDataSource(McDef.Category.Facility);
		}));
		
		tgFood.onValueChanged.AddListener((arg0 =>
		{
			if(arg0)
				updateDataSource(McDef.Category.Food);
		}));

		upArraw = this.GetComp<Image>("Bg/Container/Content/UpArrow");
		downArrow = this.GetComp<Image>("Bg/Container/Content/DownArrow");
		
		gridview = this.GetComp<GridView>("Bg/Container/Content/UI_GridView");

		txtTitle = this.GetComp<Text>("Bg/Container/Label");
		btnClose = this.GetComp<Button>("Bg/Container/BtnClose");
		btnClose.onClick.AddListener((() =>
		{
			McAppController.instance.SEManager.PlaySE("cancel");
			dismiss();
		}));

		base.Awake();
		
		// Keeps the farm list current, since it starts with the next extension. OnDestroy removes
		// this listener.
		GameWorld.Instance.farm.OnAreaExtended.AddListener (FarmExtended);

		// When a UICamera object exists, the canvas renders in camera space through it at 0.4
		// units. Otherwise the canvas keeps its existing render mode.
		GameObject uiCameraObj = GameObject.Find("UICamera");
		if (uiCameraObj != null)
		{
			uiCamera = uiCameraObj.GetComponent<Camera>();
			Canvas canvas = GetComponent<Canvas>();
			canvas.renderMode = RenderMode.ScreenSpaceCamera;
			canvas.worldCamera = uiCamera;
			canvas.planeDistance = 0.4f;
		}
	}

	private void OnDestroy()
	{
		GameWorld gw = GameWorld.Instance;
		// GameWorld or its farm may already be destroyed at teardown. Unity's overloaded bool
		// check returns early in that case instead of touching them.
		if (!gw)
			return;
		
		FarmManager farm = gw.farm;
		if (!farm)
			return;
		
		farm.OnAreaExtended.RemoveListener (FarmExtended);
	}

	public override void Start()
	{
		base.Start();
		gridview.setEdgeFadeing(false);
		gridview.setDataSourceDelegate(this);
		gridview.setGridViewDelegate(this);
		gridview.paddingSize = new Vector2(20, 5);
		gridview.Direction = GridViewDirection.GridViewDirection_Vertical;
		gridview.Column = 3;
		gridview.EnableAutoScroll = true;

		txtTitleFarm.text = LanguageMgr.getText("common/shop/farm");
		txtTitleFacility.text = LanguageMgr.getText("common/shop/facility");
		txtTitleDecor.text = LanguageMgr.getText("common/shop/spitem");
		
		// Fills the list only if setData has not done so already. A stored category above zero is
		// restored. Otherwise the list starts with all facility items, and InitDataSource selects
		// the first visible tab.
		if (datasources.Count == 0)
		{
			var category = PlayerPrefs.GetInt("category", 0);
			if (category > 0)
			{
				updateDataSource((McDef.Category)category);
			}
			else
			{
				var sdm = StaticDataManager.Instance;
				datasources.AddRange(sdm.GetItemDatas((int)McDef.ItemType.kFacility).Select((item => item.ID)));
				itemInfoOnOff = new bool[datasources.Count];
				InitDataSource();	
			}
			
		}

		gridview.reloadData();
	}

	/// <summary>
	/// Turns on the first toggle still active, in the order farm, facility, food. Only the farm
	/// branch reloads directly. The others depend on the toggle's listener, which fires only if
	/// that toggle was off before.
	/// </summary>
	private void InitDataSource()
	{
		if (tgSeed.gameObject.activeInHierarchy)
		{
			tgSeed.isOn = true;
			tgFood.isOn = false;
			tgFacility.isOn = false;
			updateDataSource(McDef.Category.Farm);
		}
		else if (tgFacility.gameObject.activeInHierarchy)
		{
			tgSeed.isOn = false;
			tgFood.isOn = false;
			tgFacility.isOn = true;
		}
		else if (tgFood.gameObject.activeInHierarchy)
		{
			tgSeed.isOn = false;
			tgFood.isOn = true;
			tgFacility.isOn = false;
		}
	}

	/// <summary>
	/// Hides a tab when its flag is true, and InitDataSource then skips it. The decor flag hides
	/// tgFood, which is bound to the TgDecor object.
	/// </summary>
	public void BlockTrigger(bool farm = false, bool decor = false, bool facility = false)
	{
		tgSeed.gameObject.SetActive(!farm);
		tgFood.gameObject.SetActive(!decor);
		tgFacility.gameObject.SetActive(!facility);
	}

	/// <summary>
	/// An items entry shows exactly those IDs and hides the toggles. Otherwise a catagory entry
	/// reloads that category, and its value must be a boxed int for the unboxing cast. The list is
	/// cleared first, so with neither key it stays empty unless Start still fills it.
	/// </summary>
	public override void setData(Dictionary<string, object> datas)
	{
		if (datas == null)
			return;

		datasources.Clear();
		if (datas.ContainsKey("items"))
		{
			datasources.AddRange(datas["items"] as IEnumerable<int>);
			itemInfoOnOff = new bool[datasources.Count];
			tgGroup.gameObject.SetActive(false);
		}
		else if (datas.ContainsKey("catagory"))
		{
			var category = (McDef.Category)(int) datas["catagory"];
			updateDataSource(category);
		}
	}

	/// <summary>
	/// Tests the category as bit flags, so a combined value appends farm, then food, then facility
	/// entries in that order.
	/// </summary>
	private void updateDataSource(McDef.Category category)
	{
		// Plays the click sound on every reload, including reloads from setData, Start and farm
		// extension.
		McAppController.instance.SEManager.PlaySE("button_click");
		
		datasources.Clear();
		var temp = new List<int>();
		var sdm = StaticDataManager.Instance;

		if ((category & McDef.Category.Farm) == McDef.Category.Farm)
		{
			// Puts the next available extension ID first when it is above zero, ahead of the type
			// 4 display items.
			var ext = GameWorld.Instance.farm.GetNextAvailableExtensionId();
			if (ext > 0)
			{
				datasources.Add(ext);
			}
			datasources.AddRange(sdm.GetItemDatasForDisplay(4).Where(item =>
			{
				// Drops only items that are Facility instances with IsStatic set; items of any
				// other class pass the filter.
				var treeFacility = item as Facility;
				return treeFacility == null || !treeFacility.IsStatic;
			} ).OrderBy((item => item.Order)).Select((item => item.ID)));
		}
		if ((category & McDef.Category.Food) == McDef.Category.Food)
		{
			datasources.AddRange(sdm.GetItemDatasForDisplay(1).Where(item =>
			{
				var food = item as Food;
				return food == null || !food.IsStatic;
			}).OrderBy((item => item.Order)).Select((item => item.ID)));
		}
		if ((category & McDef.Category.Facility) == McDef.Category.Facility)
		{
			IEnumerable<ItemData> temp2 = sdm.GetItemDatasForDisplay(2).Where(item =>
			{
				var facility = item as Facility;
				return facility == null || !facility.IsStatic;
			}).OrderBy(item => item.Order);
			temp2 = temp2.OrderBy(arg => arg.Order);
			datasources.AddRange(temp2.Select((item => item.ID)));
		}
		// The toggles match only an exact single category, so a combined value turns all three
		// off. The saved value is what Start restores later.
		tgFood.isOn = category == McDef.Category.Food ? true : false;
		tgFacility.isOn = category == McDef.Category.Facility ? true : false;
		tgSeed.isOn = category == McDef.Category.Farm ? true : false;
		PlayerPrefs.SetInt("category", (int)category);
		PlayerPrefs.Save();
		
		itemInfoOnOff = new bool[datasources.Count];
		gridview.reloadData();
	}

	// Update is called once per frame
	void Update()
	{
	}

	#region GirdViewDataSource

	public void gridViewItemDidLongPress(GridView gridview, GridViewItem cell, int idx)
	{
		if (idx >= datasources.Count)
			return;
	}

	/// <summary>
	/// Looks up the tapped ID and stops if either price cannot be met. Otherwise it logs the
	/// purchase, applies the item by type and closes the shop.
	/// </summary>
	public void gridViewItemDidClick(GridView gridview, GridViewItem cell, int idx, Vector2 offset)
	{
		if (!isShown)
			return;
		
		if (idx >= datasources.Count)
			return;

		McAppController.instance.SEManager.PlaySE("button_click");
		
		var gw = GameWorld.Instance;
		
		var item = StaticDataManager.Instance.GetItemData(datasources[idx]);

		if(CheckEnoughMoney(item) == false)
			return;

		AnalyticsManager.LogAC ("PLAYER_BUY_ITEM", item.ID.ToString());
		AnalyticsManager.Log ("PLAYER_BUY_ITEM", item.ID.ToString());

		switch ((McDef.ItemType) item.Type)
		{
			// Food is paid for and added as a set of EACH_SET_QANLITY units, so one tap gives 5.
			case McDef.ItemType.kFood:
				Pay(item);
				PlayerInventory.Instance.AddItem(item.ID, EACH_SET_QANLITY);
				PlayBuyItemParticle(item.ID);
				OnAlertButtonDidClickEvent.Invoke(this, item.ID);
				break;

			// Facilities are not charged in this method. The game switches to farm mode and either
			// shows the limit alert or asks the farm to create the item.
			case McDef.ItemType.kFacility:
				gw.CurGameMode = GameWorld.GameMode.kGameModeFarm;
				if(gw.farm.reachMaxFacility(item.ID))
					HUDController.createHUD(string.Empty,
								LanguageMgr.getText("common/alert/123"),
								HUD.HUDType.kConfirm).push(true);
				else
					gw.farm.Create(item.ID);
				break;

			case McDef.ItemType.kSpecial:
				var mcPet = PlayerDataManager.Instance.PlayerData.CurrentPet;
				var pet = gw.Pet;

				// Fires before any special-item check, so listeners get the ID even when nothing
				// below is applied.
				OnAlertButtonDidClickEvent.Invoke(this, item.ID);
				
				switch (item.ID)
				{
					case 1:
						// Charges for ID 1 only when the current pet is sick, a pet object exists
						// and it accepts the Vaccine action. Otherwise nothing is charged, but the
						// shop still closes.
						if (mcPet.IsSick && pet != null && mcPet.PerformAction(McPetDef.McPetAction.Vaccine))
						{
							Pay(item);
							AchievementController.Instance.DoAcheivement((int)AchievementController.AchievementCatagory.kAchCatagorySpecialItem, 0, item.ID, 1f);
							QuestManager.Instance.checkQuestCondition(
								(int)DonkuQuestCatagory.Medical,
								pet.PetData.UID,
								item.ID
							);
							pet.DisplayNew.InjectVaccine();
						}

						break;

					case 89:
						Pay(item);
						PlayerDataManager.Instance.PlayerData.ExtraWater++;
						break;
					
					default:

						// Integer division selects IDs 800 to 899 (for example 812 / 100 == 8).
						// These are paid for, placed on the farm and reported to quest category
						// 14. Other IDs do nothing.
						if (item.ID / 100 == 8)
						{
							Pay(item);
							gw.farm.Create(item.ID);
							QuestManager.Instance.checkQuestCondition(
								14,
								PlayerDataManager.Instance.PlayerData.CurrentPet.UID,
								item.ID
							);
						}

						break;
				}

				break;
		}

		dismiss();
	}

	/// <summary>
	/// Checks the coin and gem prices separately, each only when it is above zero. An item priced
	/// in both needs enough of both, and a free item always passes.
	/// </summary>
	private bool CheckEnoughMoney(ItemData item)
	{
		var playerData = PlayerDataManager.Instance.PlayerData;

		if (item.Cost > 0 && !(playerData.CheckPurchaseItem(McDef.ItemType.kSpecialMoney, item.Cost)))
		{
			return false;
		}
		if (item.CostGem > 0 && !playerData.CheckPurchaseItem(McDef.ItemType.kSpecialGems, item.CostGem))
		{
			return false;
		}

		return true;
	}

	private void Pay(ItemData item)
	{
		PlayerDataManager.Instance.PlayerData.Pay(item);
	}

	public void gridViewDidUpdateCell(GridView gridview, GridViewItem cell, int idx, Vector2 offset)
	{
	}

	#endregion

	#region GridViewDataSource

	public Vector2 gridViewDidCreateItemSize(GridView gridview)
	{
		return new Vector2(174, 170.0f);
	}

	/// <summary>
	/// Reuses a dequeued cell when one is available. Otherwise it instantiates the prefab and hooks
	/// its info button once, and reused cells keep that hook.
	/// </summary>
	public GridViewItem gridViewDidCreateItem(GridView gridview, int idx)
	{
		var gvItem = (ShopGridViewItem) gridview.dequeGridItem();

		if (gvItem == null)
		{
			gvItem =
				GameObject.Instantiate(Resources.Load<ShopGridViewItem>("Prefab/ShopItemGrid"));
			gvItem.OnClickInfoButton(OnClickInfoBtn);
		}

		if (idx < datasources.Count)
		{
			var item = StaticDataManager.Instance.GetItemData(datasources[idx]);
			
			gvItem.setName(LanguageMgr.getText("common/item/" + item.ID).ToUpper());
			gvItem.setSprite(McUtils.GetItemSpriteName(datasources[idx]));
			// Shows the gem price when there is one; for example, CostGem 3 with Cost 100 displays
			// 3 gems.
			gvItem.setCost(item.CostGem > 0 ? McDef.ItemType.kSpecialGems : 
				McDef.ItemType.kSpecialMoney, item.CostGem > 0? item.CostGem : item.Cost);
			// Only type 1 items show an owned count; all others pass -1.
			gvItem.setQuantity(item.Type == 1 ? PlayerInventory.Instance.GetItemCount(item.ID) : -1);
			
			//檢查是否為需要特別顯示的設施
			if(item.Type == (int)McDef.ItemType.kFacility)
			{
				Facility fData = StaticDataManager.Instance.getFacilityData(item.ID);
				if(fData != null)
				{
					gvItem.setCLKSE(
						fData.BuffAttribute.Creativity.min > 0,
						fData.BuffAttribute.Leadership.min > 0,
						fData.BuffAttribute.Kindness.min > 0,
						fData.BuffAttribute.Sociability.min > 0,
						fData.BuffAttribute.Endurance.min > 0,
						LanguageMgr.getText(string.Format("common/item_desc/{0}", item.ID)).ToUpper()
					);
				}
			}
			else
			{
				gvItem.SetInfo(LanguageMgr.getText(string.Format("common/item_desc/{0}", item.ID)).ToUpper());
			}

			// Restores this row's info state, because a recycled cell may still show another
			// row's.
			gvItem.ActiveInfo(itemInfoOnOff[idx]);
		}

		return gvItem;
	}

	void OnClickInfoBtn(ShopGridViewItem grid)
	{
		// Toggles the flag by the cell's idx, so the state follows the row rather than the
		// recycled cell.
		itemInfoOnOff[grid.idx] = !itemInfoOnOff[grid.idx];
		grid.ActiveInfo(itemInfoOnOff[grid.idx]);
	}

	public int numberOfItems(GridView gridveiew)
	{
		return datasources.Count;
	}

	public void Buy(ItemData item)
	{
		// Only records a food achievement when coins cover Cost; it neither pays nor adds items.
		if(PlayerDataManager.Instance.PlayerData.checkEnoughMoney(item.Cost))
			AchievementController.Instance.DoAcheivement((int)AchievementController.AchievementCatagory.KAchCatagoryFood, 0,item.ID,1f);
	}

	#endregion
	/// <summary>
	/// Fades in from alpha 0 over 0.3 s. isShown turns true only after showCallBack, at the end of
	/// the fade.
	/// </summary>
	public override void show()
	{
		base.gameObject.SetActive(true);		
		canvasGroup.alpha = 0;
		canvasGroup
			.DOFade(1, 0.3f)
			.SetEase(Ease.InSine).OnComplete(()=>{
				showCallBack();
				isShown = true;
			});
	}

	public override void dismiss()
	{
		// Cleared before the fade starts so that taps during the fade-out are ignored.
		// hideCallBack runs when the fade completes.
		isShown = false;
		canvasGroup
			.DOFade(0, 0.3f)
			.SetEase(Ease.OutSine).OnComplete(()=>{
				hideCallBack();
			});
	}

	void PlayBuyItemParticle(int itemId)
	{
		HomeLayer.instance.PlayGetItemEff(itemId);
	}
	
	private void FarmExtended()
	{
		// Besides reloading, this switches the tabs to farm.
		updateDataSource(McDef.Category.Farm);
	}
}
