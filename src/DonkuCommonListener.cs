/*
 * Turns game-wide shortage and warning notifications into alert dialogs and follow-up screens.
 * registerListener subscribes one private handler per event name on NotificationHelper, and the
 * finalizer removes the same names again. Most handlers build an alert through HUDController and
 * attach a button callback that picks the follow-up screen by button index. The first-aid handler
 * instead shows a custom screen and, on confirmation, vaccinates the current pet, charges for it
 * and updates achievements, quests and the game mode.
 */
using System;
using Donku.Quest.Controller;

public class DonkuCommonListener
{
	/// <summary>
	/// Lazily created on first access to Instance; the private constructor leaves Instance as the
	/// only way to get an object.
	/// </summary>
	private static DonkuCommonListener mDonkuEasyHelper;
    public static DonkuCommonListener Instance
	{
		get
		{
            if (DonkuCommonListener.mDonkuEasyHelper == null)
			{
                DonkuCommonListener.mDonkuEasyHelper = new DonkuCommonListener();
			}
            return DonkuCommonListener.mDonkuEasyHelper;
		}
	}
	private DonkuCommonListener()
	{
	}
	/// <summary>
	/// None of the handlers below run until this has been called.
	/// </summary>
	public void registerListener()
	{
		NotificationHelper.Instance.register("Event/WaterNotEnoughEvent", new Action<object>(this.onHandleNotEnoughWater));
		NotificationHelper.Instance.register("Event/GemsNotEnoughEvent", new Action<object>(this.onHandleNotEnoughGems));
		NotificationHelper.Instance.register("Event/CoinsNotEnoughEvent", new Action<object>(this.onHandleNotEnoughMoney));
		NotificationHelper.Instance.register("Event/FirstAidFirstEvent", new Action<object>(this.onHandleFirstAidFirst));
		NotificationHelper.Instance.register("Event/FoodNotEnoughEvent", new Action<object>(this.onHandleNotEnoughFood));
        NotificationHelper.Instance.register("Event/BusyPetEvent", new Action<object>(this.onHandleBusyPet));
        NotificationHelper.Instance.register("Event/BlockWayEvent", new Action<object>(this.onHandleBlockWay));
        NotificationHelper.Instance.register("Event/CheckNetwork", new Action<object>(this.onHandleCheckNetwork));
    }
	~DonkuCommonListener()
	{
		NotificationHelper.Instance.unregister("Event/WaterNotEnoughEvent", new Action<object>(this.onHandleNotEnoughWater));
		NotificationHelper.Instance.unregister("Event/GemsNotEnoughEvent", new Action<object>(this.onHandleNotEnoughGems));
		NotificationHelper.Instance.unregister("Event/CoinsNotEnoughEvent", new Action<object>(this.onHandleNotEnoughMoney));
		NotificationHelper.Instance.unregister("Event/FirstAidFirstEvent", new Action<object>(this.onHandleFirstAidFirst));
		NotificationHelper.Instance.unregister("Event/FoodNotEnoughEvent", new Action<object>(this.onHandleNotEnoughFood));
        NotificationHelper.Instance.unregister("Event/BusyPetEvent", new Action<object>(this.onHandleBusyPet));
        NotificationHelper.Instance.unregister("Event/BlockWayEvent", new Action<object>(this.onHandleBlockWay));
        NotificationHelper.Instance.unregister("Event/CheckNetwork", new Action<object>(this.onHandleCheckNetwork));
    }
	private void onHandleNotEnoughGems(object sender)
	{
		HUD hUD = HUDController.createHUD(string.Empty, LanguageMgr.getText("common/alert/116"), HUD.HUDType.kTrueFalse, null);
        // Button 1 opens the purchase screen switched to gem mode, button 0 pushes the trophies
        // screen, and any other index has no follow-up.
        hUD.OnAlertButtonDidClickEvent += delegate(HUD name, int button)
		{
            if (button == 1)
			{
				HUD hUD2 = HUDController.createHUD(string.Empty, string.Empty, "IapHUD", HUD.HUDType.kCustom, null);
				((IapHUD)hUD2).SetUiMode(IapHUD.UiMode.Gems);
				HUDController.Instance.pushHUD(hUD2, true);
			}
            else if(button == 0)
            {
                HUDController.Instance.pushHUD("ToTrophiesHUD", true);
            }
		};
	}
	private void onHandleNotEnoughMoney(object sender)
	{
		// The shared alert/106 text is a format template whose {0} slot is filled with the
		// localized coin label; the water and food alerts reuse it with their own labels.
		HUD hUD = HUDController.createHUD(string.Empty, string.Format(LanguageMgr.getText("common/alert/106"), LanguageMgr.getText("common/coins")), HUD.HUDType.kTrueFalse, null);
        hUD.OnAlertButtonDidClickEvent += delegate(HUD name, int button)
        {
            // Same branching as the gems alert, but the purchase screen opens in money mode.
            if (button == 1)
			{
				HUD hUD2 = HUDController.createHUD(string.Empty, string.Empty, "IapHUD", HUD.HUDType.kCustom, null);
				((IapHUD)hUD2).SetUiMode(IapHUD.UiMode.Money);
				HUDController.Instance.pushHUD(hUD2, true);
			}
            else if (button == 0)
            {
                HUDController.Instance.pushHUD("ToTrophiesHUD", true);
            }
		};
	}
	private void onHandleNotEnoughWater(object sender)
	{
		HUD hUD = HUDController.createHUD(string.Empty, string.Format(LanguageMgr.getText("common/alert/106"), LanguageMgr.getText("common/item/89")), HUD.HUDType.kTrueFalse, null);
        hUD.OnAlertButtonDidClickEvent += delegate(HUD name, int button)
        {
            // Only button 1 has a follow-up here: the shop opens with the listed item IDs passed
            // under the items key.
            if (button == 1)
			{
				HUDController.createHUD(string.Empty, string.Empty, "ShopHUD", HUD.HUDType.kCustom, Utils.dictionaryWithKeyValues(new object[]
				{
					"items",
					new int[]
					{
						89,
						90,
						91,
						92,
						93
					}
				})).push(true);
			}
		};
	}
	private void onHandleNotEnoughFood(object sender)
	{
		HUD hUD = HUDController.createHUD(string.Empty, string.Format(LanguageMgr.getText("common/alert/106"), LanguageMgr.getText("common/shop/spitem")), HUD.HUDType.kTrueFalse, null);
        hUD.OnAlertButtonDidClickEvent += delegate(HUD name, int button)
        {
            // Button 1 opens the shop filtered to the food category under the catagory key; button
            // 0 shows a second, confirm-only alert.
            if (button == 1)
			{
				HUDController.createHUD(string.Empty, string.Empty, "ShopHUD", HUD.HUDType.kCustom, Utils.dictionaryWithKeyValues(new object[]
				{
					"catagory",
					McDef.Category.Food
				})).push(true);
			}
            else if (button == 0)
			{
				HUDController.createHUD(string.Empty, LanguageMgr.getText("common/alert/114"), HUD.HUDType.kConfirm, null).show();
			}
		};
	}
	private void onHandleFirstAidFirst(object sender)
	{
		// Unlike the other handlers, this pushes its custom screen before subscribing to the
		// button event.
		HUD hUD = HUDController.createHUD(string.Empty, string.Empty, "VaccineHUD", HUD.HUDType.kCustom, null);
		HUDController.Instance.pushHUD(hUD, true);
        hUD.OnAlertButtonDidClickEvent += delegate(HUD name, int button)
        {
            if (button == 1)
			{
				McPet mcPet = PlayerDataManager.Instance.PlayerData.CurrentPet;
				// Conditions run left to right, so PerformAction is tried only on an awake, sick
				// pet, and payment and every later step happen only when it returns true.
				if (!mcPet.IsSleeped && mcPet.IsSick && mcPet.PerformAction(McPetDef.McPetAction.Vaccine, 0f))
				{
					ItemData itemData = StaticDataManager.Instance.GetItemData(1);
					// Item 1 is charged in kSpecialMoney when its Cost is positive, else in
					// kSpecialGems at CostGem: Cost 30 charges 30 money; Cost 0 with CostGem 5
					// charges 5 gems.
					PlayerDataManager.Instance.PlayerData.Pay((itemData.Cost <= 0) ? McDef.ItemType.kSpecialGems : McDef.ItemType.kSpecialMoney, (itemData.Cost > 0) ? itemData.Cost : itemData.CostGem);
					AchievementController.Instance.DoAcheivement((int)AchievementController.AchievementCatagory.kAchCatagorySpecialItem, 0, new object[]
					{
						1,
						1f
					});
					QuestManager.Instance.checkQuestCondition((int)DonkuQuestCatagory.Medical, mcPet.UID, 1);
					// The camera is repositioned and the mode switched to vaccine before the
					// injection plays on the world's displayed pet.
					GameWorld.Instance.UpdateCloseupCameraPosition();
					GameWorld.Instance.CurGameMode = GameWorld.GameMode.kGameModeVaccine;
					GameWorld.Instance.Pet.DisplayNew.InjectVaccine();
				}
			}
		};
	}

    /// <summary>
    /// The busy-pet, blocked-way and network handlers share one pattern: a single confirm alert
    /// with localized text and no button callback.
    /// </summary>
    private void onHandleBusyPet(object sender)
    {
        HUDController.createHUD(string.Empty, LanguageMgr.getText("common/alert/124"), HUD.HUDType.kConfirm, null).show();
    }

    private void onHandleBlockWay(object sender)
    {
        HUDController.createHUD(string.Empty, LanguageMgr.getText("common/alert/113"), HUD.HUDType.kConfirm, null).show();
    }

    private void onHandleCheckNetwork(object sender)
    {
        HUDController.createHUD(string.Empty, LanguageMgr.getText("common/alert/129"), HUD.HUDType.kConfirm, null).show();  
    }
}
