/*
 * Shows the currently selected seed's icon and price in a layer whose back button, shop button and
 * alert text are wired in Awake. show reads the selected seed id from FarmGrowablePlaceholder.
 * back resets the pet's fishing or facility-move flags, returns the game to farm mode and clears
 * that id.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

class GrowLayer : DonkuSubLayer
{
	private UICustomButtonBase btnBack;

	[SerializeField] private Button hitButton;

	ShopGridViewItem imgSeed;

	Text txtalert;
	
	private Button btnMenu;	
		 
	static UnityEngine.Events.UnityAction vc;

	public override void Awake()
	{
		base.Awake();

		// btnMenu and imgSeed come from the same object, so the tapped grid item both opens the
		// shop and displays the seed.
		btnMenu = GetComp<Button>("Bottom/ShopItemGrid");

		btnBack = GetComp<UICustomButtonBase>("BtnBack");

		txtalert = GetComp<Text>("Bottom/Text");

		imgSeed = GetComp<ShopGridViewItem>("Bottom/ShopItemGrid");

		btnBack.SetOnClickCallback(back);

		hitButton.onClick.AddListener(Click);

		btnMenu.onClick.AddListener(delegate () {
			HUDController.createHUD(string.Empty, string.Empty, "FarmShopHUD", HUD.HUDType.kCustom, null).push(true);
		});

		btnBack.enable = true;
	
		txtalert.text = LanguageMgr.getText("common/alert/149");
	}

	private void SetSelectedSeed(int id)
	{
		imgSeed.setSprite(McUtils.GetItemSpriteName(id));

		CropFoodData data = (CropFoodData)StaticDataManager.Instance.GetItemData(id);

		// A positive gem cost wins: CostGem 5 with Cost 100 shows 5 gems, while CostGem 0 shows
		// 100 money.
		imgSeed.setCost(
			data.CostGem > 0 ? McDef.ItemType.kSpecialGems : McDef.ItemType.kSpecialMoney,
			data.CostGem > 0 ? data.CostGem : data.Cost            	
		);
	}

	public override void show()
	{
		base.show();

		SetSelectedSeed(FarmGrowablePlaceholder.selectedGrowableId);
	}

	public override void back()
	{
		base.back();

		DonkuCommonBehavior _DisplayNew = GameWorld.Instance.Pet.DisplayNew;

		_DisplayNew.IsCalled = false;

		// A fishing pet only has fishing cleared; otherwise its move to a facility is cancelled
		// and marked finished.
		if (_DisplayNew.IsFishing == true)
		{
			_DisplayNew.IsFishing = false;
		}
		else
		{
			_DisplayNew.IsCancelGoingFacility = true;
			_DisplayNew.finishMoving = true;
		}

		GameWorld.Instance.CurGameMode = GameWorld.GameMode.kGameModeFarm;

		// Cleared to 0, so it must be set again before the next show.
		FarmGrowablePlaceholder.selectedGrowableId = 0;
	}

	void Click(){}



}
