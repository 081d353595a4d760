/*
 * Drives the home screen of the pet game: it wires the top bar, food, shop, AR, quest, evolution,
 * back and tips buttons, the per-pet switch buttons and the status bubble, and keeps them in step
 * with player and pet data through events. Awake looks up child widgets and subscribes to player,
 * language, achievement and notification events, Start does the first full refresh and pet
 * subscriptions, and OnDestroy undoes both. Pet updates flow through refreshPet into the growth
 * bar and displayStatus, which chooses which bubble, quest and evolution buttons show. The layer
 * also serves as the drop-item target, giving screen positions that are cached once by
 * InitFoodBtnScreenPos.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Linq;
using DG.Tweening;
using Donku.Quest.Controller;

public class HomeLayer : DonkuSubLayer, IDropItemMgr
{
    [SerializeField]
    private RectTransform QuestFinger;
    /// <summary>
    /// Seconds counted since the quest finger last toggled; compared against targetCooldown, which
    /// TriggerShowQuestFinger sets to 4 while shown, 10 while hidden, or 0 once destroyed.
    /// </summary>
    private float questFingerCooldown = 0f;
    private float targetCooldown = 0f;

    private RectTransform rectMenuRed;
    private RectTransform rectAchieveRed;

    private Text txtMenuRed;
    private Text txtAchieveRed;

    /// <summary>
    /// Switch-button rects keyed by pet UID; LevelUpHUD gets one as its anchor, and
    /// ShowLevelUpPopup only opens for UIDs found here.
    /// </summary>
    private Dictionary<int, RectTransform> donkuSwitchBtn = new Dictionary<int, RectTransform>();
    private List<McPetData> donkuList = new List<McPetData>();

    private McButton btnAR;
    private McButton btnGold;
    private McButton btnGems;
    private McButton btnMenu;
    private Button btnQuest;
    private UICustomButtonBase btnBack;

    private Button btnEvol;

    private DonkuStatusLayer statusLayer;

    private McPetStatus petStatus;
    private McButton btnFood;
    private McButton btnShop;
    private McButton btnTips;

    private Text txtMoney;
    private Text txtWater;
    private Text txtWaterTotal;
    private Text txtGems;

    private DonkuFoodMeal foodMeal;

    private Image img_bottomWood;

    private DonkuStatusView donkuStatusView;

    private Image foodBtnIcon;

    private Vector2 foodBtnScreenPos;
    private Vector2 goldBtnScreenPos;
    private Vector2 petStatusScreenPos;
    private bool _isInitBtnScreenPos = false;
    private int timerid = -1;

    public GameObject donkuSwitchButtonPrefab;
    private RectTransform switchButtonParent;

    /// <summary>
    /// Same UIDs as donkuSwitchBtn but holding the Button, used by refreshPet to rename buttons
    /// when a pet's alias changes.
    /// </summary>
    private readonly Dictionary<int, Button> createdSwitchButtons = new Dictionary<int, Button>();

    /// <summary>
    /// Starts at int.MaxValue so the first setMoney call can never be an increase and plays no coin
    /// sound.
    /// </summary>
    private int currentMoney = int.MaxValue;

    private Image imgHand;
    /// <summary>
    /// Screen position recorded by OnStartShowHand; OnShowHand compares each new x against it to
    /// pick the hand sprite.
    /// </summary>
    private Vector2 lastPos = Vector2.zero;

    /// <summary>
    /// Set in Start from the scene object named "UICamera"; used to turn world positions into
    /// screen points for drop effects.
    /// </summary>
    public static Camera uiCamera;

    // Drop2DItem
    Vector2 IDropItemMgr.GetGoldBtnScreenPos() {
        return goldBtnScreenPos;
    }
    Vector2 IDropItemMgr.GetPetStatusScreenPos()
    {
        return petStatusScreenPos;
    }
    Vector2 IDropItemMgr.GetFoodBtnScreenPos() {
        return foodBtnScreenPos;
    }
    RectTransform IDropItemMgr.GetTargetTransform() {
        return rectTransform;
    }

    private static HomeLayer _instance;

    /// <summary>
    /// Assigned in Awake, so it refers to the most recently awakened HomeLayer.
    /// </summary>
    public static HomeLayer instance
    {
        get
        {
            return _instance;
        }
    }

    public McPetStatus PetStatus
    {
        get
        {
            return petStatus;
        }
    }

    public override void onSceneLoaded(Dictionary<string, object> data)
    {

    }

    /// <summary>
    /// Widget lookups and event subscriptions come first, and base.Awake runs last so the base sees
    /// a fully wired layer.
    /// </summary>
    public override void Awake()
    {
        _instance = this;

        //for sa, debug
        donkuList = StaticDataManager.Instance.getAllDonkus();
        List<Dropdown.OptionData> dropdownItems = new List<Dropdown.OptionData>();
        foreach (McPetData p in donkuList)
        {
            dropdownItems.Add(new Dropdown.OptionData(p.Code));
        }
        var dropdown = GetComp<Dropdown>("Dropdown");
        dropdown.options = dropdownItems;
        // The selected index maps back into donkuList; the pet's Code is parsed with
        // Convert.ToInt32, so a non-numeric code throws, and the new PID is written onto the
        // current pet before GameWorld swaps its model.
        dropdown.onValueChanged.AddListener((value) =>
            {
                PlayerDataManager.Instance.PlayerData.CurrentPet.PID = System.Convert.ToInt32(donkuList[value].Code);
                GameWorld.Instance.changeDonku(PlayerDataManager.Instance.PlayerData.CurrentPet);
            });

        img_bottomWood = GetComp<Image>("BottomBar");

        donkuStatusView = GetComp<DonkuStatusView>("EmotionalNode");

        donkuStatusView.SetOnClick(OnClickDisplayStatus);

        donkuStatusView.hide();

        statusLayer = GetComp<DonkuStatusLayer>("StateLayer");
        statusLayer.dismiss();

        imgHand = GetComp<Image>("ImgHand");
        imgHand.gameObject.SetActive(false);

        petStatus = GetComp<McPetStatus>("McStatus");
        petStatus.Dragable = false;

        // Acts as a toggle: a showing status layer is dismissed, otherwise it is filled and shown;
        // the status bubble is hidden either way so both never show together.
        petStatus.onclickDelegate = a =>
        {
            if (donkuStatusView.isShowing)
            {
                StatusViewActive(false);
            }
            if (statusLayer.CurShowingState == DonkuUIDef.ShowingState.show)
            {
                statusLayer.dismiss();
            }
            else
            {
                McAppController.instance.SEManager.PlaySE("button_click");

                var pet = PlayerDataManager.Instance.PlayerData.CurrentPet;
                // Pet stats are kept on a 0–100 scale and the layer takes 0–1 fractions, so a
                // Hunger of 70 becomes 0.7.
                statusLayer.setValue(pet.Hunger / 100f, pet.Energy / 100f, pet.Hygiene / 100f, pet.Fun / 100f);
                statusLayer.show();
            }
        };

        petStatus.onLongPressDelegate = a =>
        {
            HUD curHUD = HUDController.createHUD(string.Empty, string.Empty, "DonkuProfileHUDNew", HUD.HUDType.kCustom, null);
            HUDController.Instance.pushHUD(curHUD);
        };

        foodMeal = GetComp<DonkuFoodMeal>("DonkuFoodMeal");
        foodMeal.OnClickFoodEvent += OnSelectedFood;

		txtMoney = GetComp<Text>("TopBar/BtnGoldCount/Text");
        btnGold = GetComp<McButton>("TopBar/BtnGoldCount");
        // Opens the purchase HUD on its money tab and closes the food tray so it does not stay
        // open behind the HUD.
        btnGold.AddOnClickListener(a =>
		{
            IapHUD hud = (IapHUD)HUDController.createHUD(string.Empty, string.Empty, "IapHUD", HUD.HUDType.kCustom, null);
		    hud.SetUiMode (IapHUD.UiMode.Money);
			HUDController.Instance.pushHUD (hud);
            foodMeal.hide();
		});

        btnShop = GetComp<McButton>("BtnShop/Shop");
        btnShop.AddOnClickListener(a =>
        {
            ShowShopPopup();
        });

        btnGems = GetComp<McButton>("TopBar/GemGroup/btnGem");
        btnGems.AddOnClickListener(a =>
        {
            IapHUD hud = (IapHUD)HUDController.createHUD(string.Empty, string.Empty, "IapHUD", HUD.HUDType.kCustom, null);
            hud.SetUiMode(IapHUD.UiMode.Gems);
            HUDController.Instance.pushHUD(hud);
            foodMeal.hide();

            if (McAppController.instance.useDebugBundle)
            {
                HUDController.createHUD(string.Empty, string.Empty, "DebugHUD", HUD.HUDType.kCustom, null).push(true);
            }
        });

        txtGems = GetComp<Text>("TopBar/GemGroup/btnGem/Text");

        //Init water
        txtWater = GetComp<Text>("TopBar/WaterGroup/water/txtCount");
        txtWaterTotal = GetComp<Text>("TopBar/WaterGroup/water/txtTotal");

        //FOOD BTN
        foodBtnIcon = GetComp<Image>("Control/BtnFood/FoodIcon");
        foodBtnIcon.gameObject.SetActive(false);

        btnFood = GetComp<McButton>("Control/BtnFood");
        btnFood.AddOnClickListener(a =>
        {
            ToggleFoodMeal();
        });

        //QUEST BUTTON
        btnQuest = GetComp<Button>("McStatus/btnQuest");
        // Ignored while the pet sleeps or the world is in close-up mode.
        btnQuest.onClick.AddListener(() =>
        {
            var pet = PlayerDataManager.Instance.PlayerData.CurrentPet;
            if (pet.IsSleeped || GameWorld.Instance.CurGameMode == GameWorld.GameMode.kGameModeCloseUp)
            {
                return;
            }
            ShowDonkuMissionHUD();
        });
        btnQuest.gameObject.SetActive(false);

        //Back button
        btnBack = GetComp<UICustomButtonBase>("BtnBack");
        btnBack.SetOnClickCallback(delegate ()
        {
            OnBack();
        });

        btnTips = GetComp<McButton>("BtnTips");
        btnTips.AddOnClickListener(a =>
        {
            TipsHUD hud = (TipsHUD)HUDController.createHUD(string.Empty, string.Empty, "TipsHUD", HUD.HUDType.kCustom, null);
            HUDController.Instance.pushHUD(hud);
        });
        btnTips.gameObject.SetActive(false);

        btnEvol = GetComp<Button>("McStatus/btnEvol");
        btnEvol.onClick.AddListener(() =>
        {
            var pet = PlayerDataManager.Instance.PlayerData.CurrentPet;
            if (pet.IsSleeped)
            {
                return;
            }
            if (pet.CanEvolution)
            {
                pet.EvoluteIfAvailable();
            }
        });
        btnEvol.gameObject.SetActive(false);

        switchButtonParent = GetComp<RectTransform>("McStatus/OtherPets");

        rectAchieveRed = GetComp<RectTransform>("Menu/BtnAchieve/redDot");
        rectMenuRed = GetComp<RectTransform>("Menu/BtnMenu/redDot");

        txtAchieveRed = GetComp<Text>("Menu/BtnAchieve/redDot/Text");
        txtMenuRed = GetComp<Text>("Menu/BtnMenu/redDot/Text");

		btnAR = GetComp<McButton>("BtnAR");
		btnAR.AddOnClickListener(a =>
		{
            // Without camera permission a yes/no alert is shown, and only button index 1 starts
            // the permission request, passing the scene to open afterwards.
            if (NativeUtils.hasAuthorizeCamera()) {
                SceneManager.Instance.replaceScene ("FragmentFinder");
            }else{
				var hud = HUDController.createHUD(string.Empty, LanguageMgr.getText("common/alert/148"), HUD.HUDType.kTrueFalse, null);
                hud.OnAlertButtonDidClickEvent += delegate (HUD name, int button) {
                    if (button == 1) {
                        NativeUtils.OpenCameraAuth("FragmentFinder");
                    }
                };
                hud.push(true);
			}
		});

        //Sub to player property changed
		PlayerDataManager.Instance.PlayerData.OnPlayerDataChanged += refreshPlayerData;
        LanguageMgr.Instance.OnLangChanged += OnLangChanged;

        AchievementController.Instance.OnAcheievementDoneEvent += UpdateNotice;
        AchievementController.Instance.OnAchievementGetEvent += UpdateNotice;

        // Sets the finger sprite and runs the first toggle straight away, which shows it (4 s)
        // unless compulsory missions are already finished.
        QuestFinger.GetComponent<Image>().sprite = CCSpriteController.Instance.getSpriteByName("finger");
        TriggerShowQuestFinger();

        NotificationHelper.Instance.register("Event/AllQuestFinished", OnAllQuestFinished);
        NotificationHelper.Instance.register("Event/DonkuMissionCompleteEvent", OnAllQuestFinished);

        NotificationHelper.Instance.register("Event/DonkuShowFoodMealEvent", OnShowFoodMeal);
        NotificationHelper.Instance.register("Event/QuestCoolDownEndEvent", OnQuestCoolDownEnd);

        // Builds one switch button per active pet and subscribes to each pet's update and level-up
        // events; OnDestroy removes those handlers.
        MakeDonkuIcon ();

        base.Awake();
    }

    /// <summary>
    /// Called every frame from Update. While any alert is open the finger is hidden and the timer
    /// is frozen, so the blink cycle resumes from where it stopped once the alert closes.
    /// </summary>
    private void UpdateQuestFinger()
    {
        if (QuestFinger == null)
        {
            return;
        }

        if (HUDController.Instance.AnyAlert())
        {
            QuestFinger.gameObject.SetActive(false);
        }
        else
        {
            questFingerCooldown += Time.deltaTime;
            if (questFingerCooldown >= targetCooldown)
            {
                TriggerShowQuestFinger();
            }
        }
    }

    /// <summary>
    /// Blink cycle: shown for 4 s, hidden for 10 s, repeating. Once compulsory missions are
    /// finished the finger object is destroyed and the field nulled, which makes every later call
    /// in UpdateQuestFinger and here return early.
    /// </summary>
    private void TriggerShowQuestFinger()
    {
        questFingerCooldown = 0f;
        if (QuestFinger == null)
        {
            return;
        }
        if (QuestManager.Instance.IsFinishCompusoloryMission())
        {
            Destroy(QuestFinger.gameObject);
            QuestFinger = null;
            targetCooldown = 0f;
        }
        else if (QuestFinger.gameObject.activeInHierarchy)
        {
            QuestFinger.gameObject.SetActive(false);
            targetCooldown = 10f;
        }
        else
        {
            QuestFinger.gameObject.SetActive(true);
            targetCooldown = 4f;
        }
    }

    /// <summary>
    /// Ends the called-pet state: clears the pet's IsCalled flag, hides the drag hand and back
    /// button, re-targets the current pet, and returns the parent controller to normal UI mode.
    /// </summary>
    public void OnBack()
    {

        GameWorld.Instance.Pet.DisplayNew.IsCalled = false;
        imgHand.gameObject.SetActive(false);
        btnBack.gameObject.SetActive(false);
        GameWorld.Instance.ChangeDonku(GameWorld.Instance.Pet);
        parentController.setUIMode(DonkuUIDef.UI_MODE.kNormal, null);
    }

    /// <summary>
    /// Both overloads exist so the achievement controller's single and list events can share one
    /// handler; the argument is ignored and the count is read again.
    /// </summary>
    private void UpdateNotice(List<BaseAchievement> ach)
    {
        UpdateNoticeView();
    }

    private void UpdateNotice(BaseAchievement ach)
    {
        UpdateNoticeView();
    }

    /// <summary>
    /// Counts done achievements in the five listed categories and mirrors the count on both red
    /// dots. For example 0 hides both dots, 7 shows "7", and 120 shows "99+".
    /// </summary>
    private void UpdateNoticeView()
    {
        var ach = AchievementController.Instance.GetCurrentDoneAchievement(false, AchievementController.AchievementCatagory.kAchCatagoryBuyingFacility,
                                                                                  AchievementController.AchievementCatagory.KAchCatagoryCropFood,
                                                                                  AchievementController.AchievementCatagory.kAchCatagoryFacility,
                                                                                  AchievementController.AchievementCatagory.KAchCatagoryFood,
                                                                                  AchievementController.AchievementCatagory.kAchCatagorySpecialItem);
        int n = ach.Count;

        bool isActive = n > 0;
        string txt = (n > 99) ? "99+" : n.ToString();

        rectAchieveRed.gameObject.SetActive(isActive);
        rectMenuRed.gameObject.SetActive(isActive);

        txtAchieveRed.text = txt;
        txtMenuRed.text = txt;
    }

    private void OnQuestCoolDownEnd(object obj)
    {
        // The notification payload is expected to be a boxed int pet id; only the current pet's
        // cooldown end refreshes the status bubble.
        int petid = (int)obj;
        if (petid == PlayerDataManager.Instance.PlayerData.CurrentPetID)
        {
            displayStatus();
        }
    }

    private void OnShowFoodMeal(object obj)
    {
        ToggleFoodMeal();
    }

    private void OnLangChanged(LanguageMgr.LanguageType type)
    {
        SwitchFont();
    }

    private void OnAllQuestFinished(object t)
    {
        UpdateQuestButtonState();
    }

    private void OnCallDonku()
    {
        btnBack.gameObject.SetActive(true);
    }

    /// <summary>
    /// Every show or hide of the bubble also re-evaluates the evolution button, since both depend
    /// on the same pet state.
    /// </summary>
    private void StatusViewActive(bool active)
    {
        if (active)
        {
            donkuStatusView.show();
        }
        else
        {
            donkuStatusView.hide();
        }
        UpdateEvolButtonState();
    }

    private void UpdateEvolButtonState()
    {
        var pet = PlayerDataManager.Instance.PlayerData.CurrentPet;
        // Evolution is offered only when the pet can evolve, is awake and is not exercising
        // (ExerciseId of 0 or less).
        btnEvol.gameObject.SetActive(pet.CanEvolution && !pet.IsSleeped && !(pet.ExerciseId > 0));
    }

    /// <summary>
    /// Before compulsory missions are finished the quest button is always shown. Afterwards it
    /// needs a current quest and a well pet; the hunger test is strict, so Hunger 35 hides it,
    /// while displayStatus flags hunger only below 35.
    /// </summary>
    private void UpdateQuestButtonState()
    {
        var pet = PlayerDataManager.Instance.PlayerData.CurrentPet;
        if (!QuestManager.Instance.IsFinishCompusoloryMission())
        {
            btnQuest.gameObject.SetActive(true);
        }
        else
        {
            btnQuest.gameObject.SetActive(
                QuestManager.Instance.getCurrentQuest(pet.UID) != null
                && !pet.IsSleeped
                && !pet.IsSick
                && pet.Hunger > 35.0f
                && pet.IsHappy
                && !pet.IsSleepy
            );
        }
    }

    /// <summary>
    /// Opens or closes the food tray only after several gates: a pet must exist, the world must not
    /// be in milk-feeding or vaccine mode, the pet must be awake and not exercising, and it must
    /// not be sick, which posts a first-aid notice instead.
    /// </summary>
    private void ToggleFoodMeal()
    {
        GameWorld gameWorld = GameWorld.Instance;
        RuntimeDonku runtimeDonku = gameWorld.Pet;
        if (runtimeDonku == null)
        {
            return;
        }

        if(GameWorld.IsUsingFacility)
        {
            // The busy notice is posted here, and the checks below still run.
            NotificationHelper.Instance.notice("Event/BusyPetEvent", null);
        }

        if (Compare.In(gameWorld.CurGameMode, GameWorld.GameMode.kGameModeFeedMilk, GameWorld.GameMode.kGameModeVaccine))
        {
            return;
        }

        McPet data = runtimeDonku.PetData;
        if (data.IsSleeped || data.EndExerciseTime > 0 )
        {
            return;
        }

        if (runtimeDonku.PetData.IsSick) {
            NotificationHelper.Instance.notice ("Event/FirstAidFirstEvent", null);
            return;
        }

        // Opening needs either a positive count for item 1 or, for a baby pet, at least one item
        // 76; otherwise a not-enough-food notice is posted. A baby with no item 1 but one item 76
        // still opens.
        int foodCount = PlayerInventory.Instance.GetCount(1);
        bool isBaby_n_hasMilk = data.growthState == McPetDef.McPetGrowthState.Baby && PlayerInventory.Instance.GetItemCount(76) > 0;
        if (!isBaby_n_hasMilk && foodCount <= 0)
        {
            NotificationHelper.Instance.notice("Event/FoodNotEnoughEvent", null);
            return;
        }

        foodMeal.Toggle();
    }

    /// <summary>
    /// The empty key makes refreshPlayerData do a full refresh of money, gems, water and tips.
    /// </summary>
    public override void Start()
    {
        refreshPlayerData(string.Empty);

        UpdateNoticeView();

        // Needs an object named "UICamera" in the scene; uiCamera must be set before any
        // screen-point conversion in InitFoodBtnScreenPos.
        GameObject uiCameraObj = GameObject.Find("UICamera");
        uiCamera = uiCameraObj.GetComponent<Camera>();
        refreshPet(McPetDef.UpdatedProperty.None, null);

        PlayerDataManager.Instance.PlayerData.OnPetChanged += PetChanged;

        GameWorld.Instance.OnCallDonku += OnCallDonku;

        // Runs before FirstGotoFarm is cleared below, since ShowTrophiesHUD reads that flag.
        ShowTrophiesHUD();

        SceneManager.Instance.FirstGotoFarm = false;
    }

    private void ShowTrophiesHUD()
    {
        // The cast assumes the current quest is a DonkuQuest; a null quest passes through the cast
        // and the null check skips the first HUD.
        var quest =  (Donku.Quest.Model.DonkuQuest)QuestManager.Instance.getCurrentQuest(PlayerDataManager.Instance.PlayerData.CurrentPet.UID);
        if (quest != null && quest.Id == GDSetting.datas["TUTORIAL_END_ID"] && !quest.checkIsDone())
        {
            HUDController.Instance.pushHUD("ToTrophiesHUD");
        }

        // Also pushed on the first farm visit after compulsory missions when money is under 1000.
        if(QuestManager.Instance.IsFinishCompusoloryMission() && SceneManager.Instance.FirstGotoFarm && PlayerDataManager.Instance.PlayerData.Money < 1000)
        {
            HUDController.Instance.pushHUD("ToTrophiesHUD");
        }
    }

    /// <summary>
    /// Inactive pets are skipped. Buttons are stacked by creation order at x -41 and y = 113 +
    /// 76*(n-1), so the first sits at 113, the second at 189 and the third at 265. Dictionary.Add
    /// throws if a UID repeats.
    /// </summary>
    private void MakeDonkuIcon() {
        var playerdata = PlayerDataManager.Instance.PlayerData;
        foreach (var p in playerdata.PetList) {
            if (!p.IsActive) {
                continue;
            }
            var uid = p.UID;
            var btnObj = Instantiate (donkuSwitchButtonPrefab);
            btnObj.transform.SetParent (switchButtonParent, false);
            var btn = btnObj.GetComponent<Button> ();
            // uid is copied into a local per loop pass so each button's click switches to its own
            // pet.
            btn.onClick.AddListener(() => {
                GameWorld.Instance.ChangeDonku(uid);
            });
            createdSwitchButtons.Add (uid, btn);

            int n = createdSwitchButtons.Count;

            var rect = btn.image.rectTransform;
            rect.anchoredPosition = new Vector2 (-41, 113 + 76 * (n-1));

            btnObj.GetComponentInChildren<Text> ().text = p.Alias;

            McPetData petData = StaticDataManager.Instance.getPetModelTexture(p.PID);
            // The icon sprite name is the pet's prefab name with "_tennis" appended.
            string iconName = petData.PrefabName + "_tennis";
            var icon = CCSpriteController.Instance.getSpriteByName (iconName);
            var iconImg = btn.transform.FindChild ("Icon").GetComponent<Image> ();
            iconImg.sprite = icon;
            iconImg.preserveAspect = true;
            donkuSwitchBtn.Add (p.UID, rect);
            p.OnUpdate += refreshPet;

            p.OnLevelUp += Pet_OnLevelUp;
            
        }
    }

    private void Pet_OnLevelUp(McPet pet)
    {
        ShowLevelUpPopup(pet.UID);
    }

    /// <summary>
    /// Only one level-up HUD is shown at a time; further pending level-ups are shown one by one
    /// through CheckLevelUpList, which the HUD calls back with its pet UID.
    /// </summary>
    private void ShowLevelUpPopup(int pUID)
    {
        if(donkuSwitchBtn.ContainsKey(pUID) && HUDController.Instance.findHUD<LevelUpHUD>() == null)
        {
            var petData = PlayerDataManager.Instance.PlayerData.GetPetByID(pUID);

            LevelUpHUD hud = (LevelUpHUD)HUDController.createHUD(string.Empty, string.Empty, "LevelUpHUD", HUD.HUDType.kCustom, null);
            hud.SetData(pUID, donkuSwitchBtn[pUID], StaticDataManager.Instance.GetLvUpRewardData(petData.Level).ItemId, CheckLevelUpList);
            HUDController.Instance.pushHUD(hud);
        }
    }

    /// <summary>
    /// Removes the finished pet from the pending level-up set and opens the next pending one. show
    /// calls it with -1, which matches no key, so it only starts the queue.
    /// </summary>
    private void CheckLevelUpList(int pUID)
    {
        var dict = PlayerDataManager.Instance.PlayerData.showLvUpPetUID;
        if (dict.ContainsKey(pUID))
        {
            dict.Remove(pUID);
        }

        if (dict.Count > 0)
        {
            ShowLevelUpPopup(dict.Keys.First());
        }
    }

    private void OnDonkuValueChanged(McPetDef.UpdatedProperty key, Dictionary<string, object> data)
    {

    }

    /// <summary>
    /// Closes the current pet's status layer and food tray before refreshing so they never show the
    /// previous pet's data.
    /// </summary>
    private void PetChanged(McPet mPet)
    {
        statusLayer.dismiss();
        foodMeal.hide();
        refreshPet(McPetDef.UpdatedProperty.None, null);
    }

    private void ShowDonkuMissionHUD()
    {
        DonkuMissionHUD hud = (DonkuMissionHUD)HUDController.createHUD(string.Empty, string.Empty, "DonkuMissionHUD", HUD.HUDType.kCustom, null);
        hud.SetMission(PlayerDataManager.Instance.PlayerData.CurrentPet.UID);
        HUDController.Instance.pushHUD(hud);
    }

    /// <summary>
    /// The shop is not opened during milk feeding or vaccine mode, but the food tray is closed
    /// either way.
    /// </summary>
    private void ShowShopPopup()
    {

        if (!Compare.In(GameWorld.Instance.CurGameMode, GameWorld.GameMode.kGameModeFeedMilk, GameWorld.GameMode.kGameModeVaccine))
        {
            HUD hud = HUDController.createHUD(string.Empty, string.Empty, "ShopHUD", HUD.HUDType.kCustom, null);
            HUDController.Instance.pushHUD(hud);
        }

        foodMeal.hide();
    }

    /// <summary>
    /// Hides the bubble first, so the isShowing test in DisplayStatusCondition cannot block a
    /// refresh, then shows it again only when allowed. It also refreshes the quest button because
    /// both read the same pet state.
    /// </summary>
    public void displayStatus()
    {
        StatusViewActive(false);
        McPet pet = PlayerDataManager.Instance.PlayerData.CurrentPet;
        if (DisplayStatusCondition(pet))
        {
            bool b_farm = false;
            // Sick only counts while awake, hunger is flagged below 35, upset only when the pet is
            // not dirty; the farm flag is always passed as false here.
            donkuStatusView.setStatus(pet.IsSick && !pet.IsSleeped, pet.Hunger < 35f, pet.IsUpset && ! pet.IsDirty, pet.IsSleepy, b_farm);
            StatusViewActive(true);
        }
        else
        {
            StatusViewActive(false);
        }
        UpdateQuestButtonState();
    }

    public void HideDisplayStatus() {
        StatusViewActive(false);
    }

    /// <summary>
    /// Starts false only when the runtime pet is injecting a vaccine, then turns false for any
    /// blocking HUD, open status panel, non-farm mode, sleep, exercise or facility use.
    /// </summary>
    private bool DisplayStatusCondition(McPet pet)
    {
        bool condition = true;

        if (GameWorld.Instance.Pet != null)
        {
            condition = GameWorld.Instance.Pet.DisplayNew.State != DonkuCommonBehavior.BehaviorState.INJECT_VACCINE;
        }
        //不顯示條件
        if (
            HUDController.Instance.findHUD<VaccineHUD>() != null
            || HUDController.Instance.findHUD<DonkuMissionHUD>() != null
            || statusLayer.CurShowingState != DonkuUIDef.ShowingState.hidden
            || donkuStatusView.isShowing
            || GameWorld.Instance.CurGameMode != GameWorld.GameMode.kGameModeFarm
            || pet.IsSleeped
            || pet.ExerciseId > 0
            || GameWorld.IsUsingFacilityByPet(pet)
        )
        {
            condition = false;
        }

        return condition;
    }

    /// <summary>
    /// Each bubble type maps to an action. For the generic status, a dirty pet goes to the bedroom
    /// scene, an angry pet is called over, and otherwise the food tray opens.
    /// </summary>
    private void OnClickDisplayStatus(DonkuStatusView.Status status)
    {
        HideDisplayStatus();
        if (status == DonkuStatusView.Status.borning)
        {
            McPet pet = PlayerDataManager.Instance.PlayerData.CurrentPet;
            if (GameWorld.IsUsingFacility || pet.IsSleeped || pet.EndExerciseTime > 0)
            {
                return;
            }

            if (pet.IsDirty)
            {
                if (PlayerDataManager.Instance.PlayerData.CurrentPet.ExerciseId > 0 || PlayerDataManager.Instance.PlayerData.CurrentPet.IsSleeped)
                {
                    NotificationHelper.Instance.notice("Event/BusyPetEvent", null);
                }
                else
                {
                    SceneManager.Instance.replaceScene("BedRoomScene");
                }
            }
            else if (pet.IsAngry)
            {
                GameWorld.Instance.CallDonku();
            }
            else
            {
                ToggleFoodMeal();
            }
        }
        else if (status == DonkuStatusView.Status.hungry)
        {
            ToggleFoodMeal();
        }
        else if (status == DonkuStatusView.Status.sick)
        {
            McPet pet = PlayerDataManager.Instance.PlayerData.CurrentPet;
            // A vaccine is offered only for a sick, awake, non-exercising pet not using a
            // facility, in farm or close-up mode.
            if (GameWorld.IsUsingFacility || pet.IsSleeped || pet.EndExerciseTime > 0 || !pet.IsSick || !Compare.In(GameWorld.Instance.CurGameMode, GameWorld.GameMode.kGameModeFarm, GameWorld.GameMode.kGameModeCloseUp))
            {
                return;
            }
            HUD hud = HUDController.createHUD(string.Empty, string.Empty, "VaccineHUD",
             HUD.HUDType.kCustom, null);
            HUDController.Instance.pushHUD(hud);
            // The handler is attached after the push, and only button 1 leads to the purchase.
            hud.OnAlertButtonDidClickEvent += delegate (HUD name, int button)
            {
                if (button == 1)
                {
                    OnBuyVaccine();
                }
            };
        }
        else if (status == DonkuStatusView.Status.mission)
        {
            ShowDonkuMissionHUD();
        }
    }

    /// <summary>
    /// Only runs when the pet is sick and its Vaccine action succeeds. The price of item 1 is paid
    /// in money when Cost is above 0, otherwise in gems at CostGem; for example Cost 0 and CostGem
    /// 5 takes 5 gems.
    /// </summary>
    private void OnBuyVaccine()
    {
        McPet pet = PlayerDataManager.Instance.PlayerData.CurrentPet;
        if (pet.IsSick && pet.PerformAction(McPetDef.McPetAction.Vaccine))
        {
            ItemData item = StaticDataManager.Instance.GetItemData(1);
            PlayerDataManager.Instance.PlayerData.Pay(item.Cost > 0 ? McDef.ItemType.kSpecialMoney : McDef.ItemType.kSpecialGems, item.Cost > 0 ? item.Cost : (item.CostGem));

            AchievementController.Instance.DoAcheivement((int)AchievementController.AchievementCatagory.kAchCatagorySpecialItem, 0, 1, 1f);

            QuestManager.Instance.checkQuestCondition((int)DonkuQuestCatagory.Medical, pet.UID, 1);

            GameWorld.Instance.UpdateCloseupCameraPosition();
            // Switching to vaccine mode makes ToggleFoodMeal and ShowShopPopup return early and
            // hides the status bubble while the shot plays.
            GameWorld.Instance.CurGameMode = GameWorld.GameMode.kGameModeVaccine;
            GameWorld.Instance.Pet.DisplayNew.InjectVaccine();

            AnalyticsManager.Log("HOKU_SICK_TIME", 1.ToString());
            AnalyticsManager.LogAC("HOKU_SICK_TIME", 1.ToString());
        }
    }

    /// <summary>
    /// Mirrors the subscriptions from Awake, MakeDonkuIcon and Start. Pet handlers are removed from
    /// every pet in the list, and removing a handler that was never added does nothing.
    /// </summary>
    void OnDestroy()
    {
        foodMeal.OnClickFoodEvent -= OnSelectedFood;
        PlayerDataManager.Instance.PlayerData.OnPlayerDataChanged -= refreshPlayerData;
        LanguageMgr.Instance.OnLangChanged -= OnLangChanged;
        AchievementController.Instance.OnAcheievementDoneEvent -= UpdateNotice;
        AchievementController.Instance.OnAchievementGetEvent -= UpdateNotice;

        NotificationHelper.Instance.unregister("Event/AllQuestFinished", OnAllQuestFinished);
        NotificationHelper.Instance.unregister("Event/DonkuMissionCompleteEvent", OnAllQuestFinished);
        NotificationHelper.Instance.unregister("Event/DonkuShowFoodMealEvent", OnShowFoodMeal);
        NotificationHelper.Instance.unregister("Event/QuestCoolDownEndEvent", OnQuestCoolDownEnd);

        McScheduler.Instance.RemoveHandler(timerid);

        foreach (McPet pet in PlayerDataManager.Instance.PlayerData.PetList)
        {
            pet.OnUpdate -= refreshPet;
            pet.OnLevelUp -= Pet_OnLevelUp;
        }
        PlayerDataManager.Instance.PlayerData.OnPetChanged -= PetChanged;

        // GameWorld may already be gone at teardown, hence the null test before unsubscribing.
        var world = GameWorld.Instance;
        if (world != null)
        {
            world.OnCallDonku -= OnCallDonku;
        }
    }

    public void setGrownthState(int lv, float percentage)
    {
        petStatus.setGrownthState(lv, percentage, parentController.CurrentUIMode);
    }

    /// <summary>
    /// The coin sound plays only on an increase over the last shown value, so spending or an equal
    /// value stays silent.
    /// </summary>
    public void setMoney(int money)
    {
        if(money > currentMoney)
        {
            McAppController.instance.SEManager.PlaySE("get_money");
        }
        currentMoney = money;
        txtMoney.text = currentMoney.ToString();
    }

    /// <summary>
    /// Closes the tray and calls the pet over. Item 76 switches the world straight into
    /// milk-feeding mode, while any other item goes through the parent's feed UI mode with the item
    /// passed under "selectedItem".
    /// </summary>
    public void OnSelectedFood(ItemInstance item)
    {
        foodMeal.Toggle();
        GameWorld.Instance.CallDonku();
        if (item.id == 76)
        {
            GameWorld.Instance.CurGameMode = GameWorld.GameMode.kGameModeFeedMilk;
        } else {
            parentController.setUIMode(DonkuUIDef.UI_MODE.kFeedPet, Utils.dictionaryWithKeyValues(new object[] { "selectedItem", item }));
        }
    }

    /*
     *
     *DonkuSubLayer
     *
     */
    public override void reset()
    {
        // Buttons are shrunk to zero so show can pop them in with an elastic tween.
        btnFood.transform.localScale = new Vector3(0, 0, 1);
        petStatus.transform.localScale = new Vector3(0, 0, 1);
        btnShop.transform.localScale = new Vector3(0, 0, 1);
        btnAR.transform.localScale = new Vector3(0, 0, 1);
        donkuStatusView.hide();

        UpdateQuestButtonState();
        UpdateEvolButtonState();
        UpdateTipsButton();
    }

    public override void show()
    {
        base.show();

        // Clears the farm's selected growable on every entry to the home screen.
        FarmGrowablePlaceholder.selectedGrowableId = 0;

        float delay = 0.3f;

        btnFood.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutElastic).SetDelay(delay);
        btnShop.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutElastic).SetDelay(delay);
        btnAR.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutElastic).SetDelay(delay);
        // Work that needs the final layout waits for the status widget's tween to end: screen
        // points cached in InitFoodBtnScreenPos are taken at full scale, and pending level-ups
        // start then.
        petStatus.transform.DOScale (Vector3.one, 0.3f).SetEase (Ease.OutElastic).SetDelay(delay).OnComplete(() => {
            refreshPet(McPetDef.UpdatedProperty.None, null);
            CheckLevelUpList(-1);
            InitFoodBtnScreenPos();
        });

        ResetBackButton();
    }

    public void ResetBackButton()
    {
        RuntimeDonku runtimeDonku = GameWorld.Instance.Pet;
        btnBack.gameObject.SetActive(runtimeDonku != null && runtimeDonku.DisplayNew.IsCalled);
    }

    public override void dismiss()
    {
        McScheduler.Instance.RemoveHandler(timerid);
        petStatus.DestroyGrowthEff();
        base.dismiss();
    }

    /// <summary>
    /// The pop-in tween runs only when the button goes from hidden to shown, so repeated calls
    /// while it is visible don't replay it.
    /// </summary>
    public void UpdateTipsButton()
    {
        bool show = TipsMgr.instance.CheckTipActive();
        if(show && !btnTips.gameObject.activeInHierarchy)
        {
            btnTips.transform.localScale = new Vector3(0, 0, 1);
            btnTips.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutElastic).SetDelay(0.3f);
        }
        btnTips.gameObject.SetActive(show);
    }

    /// <summary>
    /// Each key refreshes only its own counter; an empty key refreshes money, gems, water and the
    /// tips button together.
    /// </summary>
    public void refreshPlayerData(string key)
    {
        if (key.Equals("Money"))
        {
            setMoney(PlayerDataManager.Instance.PlayerData.Money);
        }
        if (key.Equals("Gem"))
        {
            SetGem(PlayerDataManager.Instance.PlayerData.Gems);
        }
        if (key.Equals("Water"))
        {
            RefreshPlayerWater();
        }

        if (string.IsNullOrEmpty(key))
        {
            RefreshPlayerWater();
            SetGem(PlayerDataManager.Instance.PlayerData.Gems);
            setMoney(PlayerDataManager.Instance.PlayerData.Money);
            //如果沒有key 代表是第一次進來
            UpdateTipsButton();
        }
    }

    /// <summary>
    /// Zero or negative water is wrapped in a red rich-text color tag; the maximum is always
    /// written as plain text.
    /// </summary>
    void RefreshPlayerWater()
    {
        if (PlayerDataManager.Instance.PlayerData.Water <= 0)
        {
            txtWater.text = "<color=#ff0000ff>" + PlayerDataManager.Instance.PlayerData.Water + "</color>";
        }
        else
        {
            txtWater.text = "" + PlayerDataManager.Instance.PlayerData.Water;
        }

        txtWaterTotal.text = PlayerDataManager.Instance.PlayerData.MaxWater.ToString();
    }

    void SetGem(int gem)
    {
        txtGems.text = "" + gem;
    }

    /// <summary>
    /// UpdatedProperty is tested as bit flags: an update with the Alias bit only renames switch
    /// buttons, and any other value, including None, redraws the growth bar. Both paths end by
    /// re-evaluating the status bubble.
    /// </summary>
    public void refreshPet(McPetDef.UpdatedProperty key, Dictionary<string, object> obj)
    {
        if (petStatus == null)
        {
            return;
        }

        if ((key & McPetDef.UpdatedProperty.Alias) != 0)
        {
            foreach (McPet pet in PlayerDataManager.Instance.PlayerData.PetList)
            {
                if (createdSwitchButtons.ContainsKey(pet.UID) && createdSwitchButtons[pet.UID] != null)
                {
                    createdSwitchButtons[pet.UID].GetComponentInChildren<Text>().text = pet.Alias; 
                }
            }
        }
        else
        {
            var curPet = PlayerDataManager.Instance.PlayerData.CurrentPet;
            var maxLv = (int)GDSetting.datas["DONKU_LEVEL_MAX"];
            // Progress is measured between the XP needed for this level and for the next. For
            // example at level 3 with thresholds 100 and 250 and XP 160, the bar shows 60/150 =
            // 0.4. At max level both thresholds are the same, the range is 0, and the bar is drawn
            // full.
            float currLevelRange = StaticDataManager.Instance.GetExperience(curPet.Level >= maxLv ? maxLv : curPet.Level + 1) - StaticDataManager.Instance.GetExperience(curPet.Level);
            if (currLevelRange == 0)
            {
                setGrownthState(maxLv, 1);
            }
            else
            {
                float distFromLevelStart = curPet.XP - StaticDataManager.Instance.GetExperience(curPet.Level);
                setGrownthState(curPet.Level, distFromLevelStart / currLevelRange);
            }
        }
        displayStatus();
    }

    /// <summary>
    /// Computed once and cached; later layout or camera changes are not picked up. Requires
    /// uiCamera from Start.
    /// </summary>
    private void InitFoodBtnScreenPos()
    {
        if (!_isInitBtnScreenPos)
        {
            RectTransform foodBtnPointer = GetComp<RectTransform>("Control/BtnFood/particlePointer");
            foodBtnScreenPos = uiCamera.WorldToScreenPoint(foodBtnPointer.position);
            goldBtnScreenPos = uiCamera.WorldToScreenPoint(btnGold.transform.position);
            petStatusScreenPos = uiCamera.WorldToScreenPoint(petStatus.transform.position);
            _isInitBtnScreenPos = true;
        }
    }

    public void PlayGetItemEff(int itemId)
    {
        InitFoodBtnScreenPos();
        ResetFoodBtn();
        // The icon sprite is "f" followed by the item's ReferenceId padded to three digits, so
        // ReferenceId 7 gives "f007".
        foodBtnIcon.sprite = CCSpriteController.Instance.getSpriteByName(string.Format("f{0:000}", StaticDataManager.Instance.GetItemData(itemId).ReferenceId));
        PlayFoodDropToBtn();
    }

    /// <summary>
    /// The icon falls from y 200 to 60 in 0.5 s while it fades out from 0.3 s to 0.7 s; the landing
    /// triggers the button shake, a sound and a collect particle at the cached food-button screen
    /// point.
    /// </summary>
    private void PlayFoodDropToBtn()
    {
        foodBtnIcon.gameObject.SetActive(true);
        foodBtnIcon.rectTransform.DOLocalMoveY(60, 0.5f, false).OnComplete(delegate ()
        {
            ShakeFoodBtn();
            McAppController.instance.SEManager.PlaySE("pick");
            UiParticleMgr.instance.ShowParticle("Particle/eff_collect", foodBtnScreenPos, null, DestroyParticle);
        });

        foodBtnIcon.DOFade(0, 0.4f).SetDelay(0.3f).SetEase(Ease.OutSine);
    }

    private void DestroyParticle(ParticleSystem ps)
    {
        // Destroys the particle's object after its duration in seconds, so the effect is not cut
        // short.
        Destroy(ps.gameObject, ps.duration);
    }

    /// <summary>
    /// A quick grow to 1.2 over 0.1 s, then an elastic settle back to 1.
    /// </summary>
    private void ShakeFoodBtn()
    {
        btnFood.rectTransform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.1f).OnComplete(delegate ()
        {
            btnFood.rectTransform.DOScale(new Vector3(1f, 1f, 1f), 0.3f).SetEase(Ease.OutElastic);
        });
        
    }

    private void ResetFoodBtn()
    {
        // Puts the icon back at its start height and fully opaque, undoing the previous drop's
        // move and fade.
        foodBtnIcon.rectTransform.anchoredPosition = new Vector2(0f, 200f);
        foodBtnIcon.color = Color.white;
    }

    /*
     *
     *
     * Drop2DItem 
     *
     * 
     */

    public void ShowDropItem(Vector3 worldPos, List<DropItemData2D> itemList) {
        // Screen points must exist before DropItemMgr asks this layer, through IDropItemMgr, where
        // items should fly.
        InitFoodBtnScreenPos();
        DropItemMgr.instance.ShowDropItem(worldPos, itemList, this, Camera.main, uiCamera);
    }

    public void OnStartShowHand(Vector2 startPos) {
        lastPos = startPos;
    }

    public void OnShowHand(Vector2 startPos) 
    {
        imgHand.gameObject.SetActive(true);
        Vector2 localPoint;
        // Converts the screen point into the canvas's local space so the hand image can be placed
        // with anchoredPosition.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(CanvasContainer.GetComponent<RectTransform>(),
            startPos, CanvasContainer.worldCamera, out localPoint);

        // Compares against the drag start: moving right, or left by less than 10, uses hand03;
        // moving left by more than 10 uses hand01; exactly 10 keeps the current sprite. For
        // example a start x of 300 and a current x of 280 gives a difference of 20, so hand01.
        if (lastPos.x - startPos.x < 10) {
            imgHand.sprite = Instantiate(Resources.Load("UI/UI03_home/ui_home_hand03", typeof(Sprite))) as Sprite;
        } else if (lastPos.x - startPos.x > 10) {
            imgHand.sprite = Instantiate(Resources.Load("UI/UI03_home/ui_home_hand01", typeof(Sprite))) as Sprite;
        }
        imgHand.rectTransform.anchoredPosition = localPoint;
    }

    /// <summary>
    /// Places the hand at the release point before hiding it, so the next show starts from there.
    /// </summary>
    public void onReleaseHand(Vector2 startPos) 
    {
        Vector2 localPoint;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(CanvasContainer.GetComponent<RectTransform>(),
            startPos, CanvasContainer.worldCamera, out localPoint);
        imgHand.rectTransform.anchoredPosition = localPoint;
        imgHand.gameObject.SetActive(false);
    }

    private void Update()
    {
        UpdateQuestFinger();
    }

}
