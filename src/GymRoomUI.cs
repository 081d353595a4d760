/*
 * Drives the gym scene's screen: a daily gym mission panel with progress and a claim button, three
 * paid items that shorten the current pet's exercise, one switch button per active pet, and the
 * current pet's growth bar. Awake finds the UI parts, prices the items, fills the mission texts,
 * builds the pet buttons and subscribes to pet and player events. OnDestroy removes the pet
 * update, exercise and pet-changed handlers. Pet events go to refreshPet for the growth bar and to
 * refreshUi for the mission progress.
 */
using System;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using UnityEngine.UI;
using Spine;
using DG.Tweening;

public class GymRoomUI : FENSALIXScene {

    [SerializeField] StaticFarmManager staticFarm;
    [SerializeField] UICustomButtonBase backButton;

    Text[] textCondition;
    Text[] textCurrent;
    Button btnGet;

    Text txtDailyTitle;
    Text txtReward;

    /// <summary>
    /// Button 0 uses item index 2, button 1 uses index 1 and button 2 uses index 0; see Awake.
    /// </summary>
    [SerializeField] UICustomButtonBase[] btnReduce = new UICustomButtonBase[3];
    Text txtReduceLow;
    Text txtReduceMiddle;
    Text txtReduceHigh;

    [SerializeField] Image imgStar;

    McPetStatus petStatus;

    /// <summary>
    /// Parallel to reduceDuration: item index i is bought as specicalItemID[i] and shortens the
    /// exercise by reduceDuration[i].
    /// </summary>
    int[] specicalItemID = new int[3] { 68, 69, 70 };
    float[] reduceDuration = new float[3] { 10, 30, 90 };

    /// <summary>
    /// Set when a reduce button is tapped and read again when the purchase is confirmed.
    /// </summary>
    int selectedItemIdx = 0;
    /// <summary>
    /// Sum of all gym mission rewards, computed once in Awake for the reward label.
    /// </summary>
    float reward = 0;

    RectTransform switchButtonParent;

    [SerializeField] Button IconPrefab;

    /// <summary>
    /// Switch buttons keyed by pet UID, used to update their names; Add allows each UID only once.
    /// </summary>
    Dictionary<int, Button> createdSwitchButtons = new Dictionary<int, Button>();

    void Awake() {
        base.Awake();
        petStatus = GetComp<McPetStatus>("McStatus");
        petStatus.ActivePetIcon(true);
        txtDailyTitle = GetComp<Text>("DailyMission/Header/Content/Text");
        textCondition = GetChildComps<Text>("DailyMission/Header/Content/Condition/Left");
        textCurrent = GetChildComps<Text>("DailyMission/Header/Content/Condition/Right");
        txtReward = GetComp<Text>("DailyMission/Header/Content/Image/Text");
        btnGet = GetComp<Button>("DailyMission/Header/Content/Image");

        txtReduceLow = GetComp<Text>("Low/Text");
        txtReduceMiddle = GetComp<Text>("Middle/Text");
        txtReduceHigh = GetComp<Text>("High/Text");

        switchButtonParent = GetComp<RectTransform>("McStatus/OtherPets");

        btnGet.onClick.AddListener(() => {
            float _reward = 0;
            List<BaseAchievement> l = AchievementController.Instance.FilterAchievement(AchievementController.AchievementCatagory.kAchCatagoryGYM);
            // The first gym entry's IsGet stands for the whole set, since all of them are claimed
            // together below.
            if (!l[0].IsGet) {
                if (AchievementController.Instance.checkDailyMissionComplete()) {
                    foreach (BaseAchievement a in l) {
                        DailyAchievement _a = (DailyAchievement)a;
                        AchievementController.Instance.GotReward(_a);
                        _reward += _a.Reward;
                    }
                    // The summed reward is cast to int, dropping any fraction. Example: rewards of
                    // 10, 15 and 25 pay 50.
                    PlayerDataManager.Instance.PlayerData.Money += (int)_reward;
                    HUDController.Instance.pushHUD(HUDController.createHUD(string.Empty, String.Format(LanguageMgr.getText("common/alert/109"), _reward)), true);
                }
                else {
                    HUDController.Instance.pushHUD(HUDController.createHUD(string.Empty, LanguageMgr.getText("common/alert/110")), true);
                }
                // Runs in both branches so the button and labels match the new state.
                UpdateAchievementUi();
            }
        });

        // The buttons map to item indexes in reverse order.
        btnReduce[0].SetOnClickCallback(() => {
            onClickReduceTimeItem(2);
        });

        btnReduce[1].SetOnClickCallback(() => {
            onClickReduceTimeItem(1);
        });

        btnReduce[2].SetOnClickCallback(() => {
            onClickReduceTimeItem(0);
        });

        //회복시간 감소 Item 가격설정.
        ItemData data = StaticDataManager.Instance.GetItemData(specicalItemID[0]);
        txtReduceLow.text = string.Format("$ {0}", data.Cost);
        data = StaticDataManager.Instance.GetItemData(specicalItemID[1]);
        txtReduceMiddle.text = string.Format("$ {0}", data.Cost);
        data = StaticDataManager.Instance.GetItemData(specicalItemID[2]);
        txtReduceHigh.text = string.Format("$ {0}", data.Cost);

        List<BaseAchievement> list = AchievementController.Instance.FilterAchievement(AchievementController.AchievementCatagory.kAchCatagoryGYM);

        // Assumes there are at least as many condition and current texts as gym missions.
        for (int i = 0; i < list.Count; i++) {
            textCondition[i].text = LanguageMgr.getText(list[i].Data.Description).ToUpper();
        }

        for (int i = 0; i < list.Count; i++) {
            DailyAchievement a = (DailyAchievement)list[i];
            textCurrent[i].text = string.Format("{0} / {1}", a.DoneTime, a.RandomDoneTime).ToUpper();
            reward += a.Reward;
            Debug.Log("random" + a.RandomSeed);
        }

        txtReward.text = reward.ToString();
        txtDailyTitle.text = LanguageMgr.getText("gym/title").ToUpper();

        PlayerData data1 = PlayerDataManager.Instance.PlayerData;

        foreach (McPet pet in data1.PetList) {
            // Every pet is subscribed, not only the current one, so switching pets needs no new
            // subscription.
            pet.OnUpdate += refreshPet;
            pet.OnExerciseDone += refreshUi;
        }

        backButton.SetOnClickCallback(Back);

        // Draws the mission progress once before any pet event arrives.
        refreshUi(null);
        MakeDonkuIcon();

        PlayerDataManager.Instance.PlayerData.OnPetChanged += PetChanged;
    }

    void MakeDonkuIcon() {
        PlayerData data = PlayerDataManager.Instance.PlayerData;
        foreach (McPet pet in data.PetList) {
            // Only active pets get a switch button.
            if (!pet.IsActive) {
                continue;
            }
            // The UID value is copied so each click handler keeps its own pet's UID.
            int PET_UID = pet.UID;
            Button b = GameObject.Instantiate(IconPrefab);
            b.transform.SetParent(switchButtonParent, false);
            Button button = b.GetComponent<Button>();
            button.onClick.AddListener(() => {
                GameWorld.Instance.ChangeDonku(PET_UID);
            });

            createdSwitchButtons.Add(PET_UID, button);
            // cIndex is the count after adding, so buttons stack 76 units apart from y = 113: the
            // first at 113, the second at 189 and the third at 265.
            int cIndex = createdSwitchButtons.Count;
            RectTransform r = button.image.rectTransform;

            r.anchoredPosition = new Vector2(-41, 113 + 76 * (cIndex - 1));

            //Alias
            b.GetComponentInChildren<Text>().text = pet.Alias;

            McPetData petData = StaticDataManager.Instance.getPetModelTexture(pet.PID);

            // The icon sprite name is the pet's prefab name followed by _tennis.
            string path = petData.PrefabName + "_tennis";

            Sprite sp = CCSpriteController.Instance.getSpriteByName(path);

            Image img = (button.transform.FindChild("Icon")).GetComponent<Image>();

            img.sprite = sp;
            img.preserveAspect = true;

            pet.OnUpdate += OnDonkuValueChanged;
        }
    }

    void OnDonkuValueChanged(McPetDef.UpdatedProperty prop, Dictionary<string, object> data) {
        // Reacts only when the Alias bit is set in the flags; all switch buttons are then
        // relabelled, and pets without a button are skipped.
        if ((prop & McPetDef.UpdatedProperty.Alias) != 0) {
            foreach (McPet pet in PlayerDataManager.Instance.PlayerData.PetList) {
                if (createdSwitchButtons.ContainsKey(pet.UID)) {
                    Button button = createdSwitchButtons[pet.UID];

                    if (button != null)
                        button.GetComponentInChildren<Text>().text = pet.Alias;
                }
            }
        }
    }

    void Start() {

        // Fills the growth bar for the current pet at scene start.
        refreshPet(McPetDef.UpdatedProperty.None, null);
        McAppController.instance.BGMManager.LoopBGMSimple(2);
    }

    void refreshUi(McPet pet) {
        UpdateAchievementUi();
    }

    void UpdateAchievementUi() {
        List<BaseAchievement> list = AchievementController.Instance.FilterAchievement(AchievementController.AchievementCatagory.kAchCatagoryGYM);

        for (int i = 0; i < list.Count; i++) {
            DailyAchievement a = (DailyAchievement)list[i];
            textCurrent[i].text = string.Format("{0} / {1}", a.DoneTime, a.RandomDoneTime).ToUpper();
        }

        // The claim button is enabled only while the missions are complete and not yet claimed;
        // the & operator evaluates both sides.
        btnGet.interactable = AchievementController.Instance.checkDailyMissionComplete() & !AchievementController.Instance.FilterAchievement(AchievementController.AchievementCatagory.kAchCatagoryGYM)[0].IsGet;

        // Once the missions are claimed, the reward label shows a message text instead of the
        // amount.
        if (AchievementController.Instance.checkDailyMissionComplete() && AchievementController.Instance.FilterAchievement(AchievementController.AchievementCatagory.kAchCatagoryGYM)[0].IsGet) {
            txtReward.text = LanguageMgr.getText("common/alert/128");
        }
    }

    public void Back() {
        // The flag is set before leaving so it is already in place when the previous scene comes
        // back.
        GameWorld.spawnAtGymRoom = true;
        SceneManager.Instance.backScene();
    }

    public override void onSceneLoaded(Dictionary<string, object> data) {
        // The optional petUid entry selects the pet for this scene and must hold an int.
        if (data != null && data.ContainsKey("petUid"))
            PlayerDataManager.Instance.PlayerData.CurrentPetID = (int)data["petUid"];
    }

    void OnDestroy() {
        // If the player manager no longer exists, nothing is unsubscribed.
        if (PlayerDataManager.Instance == null)
            return;

        PlayerData data = PlayerDataManager.Instance.PlayerData;
        foreach (McPet pet in data.PetList) {
            pet.OnUpdate -= refreshPet;
            pet.OnExerciseDone -= refreshUi;
        }

        PlayerDataManager.Instance.PlayerData.OnPetChanged -= PetChanged;
    }

    void PetChanged(McPet mPet) {
        refreshPet(McPetDef.UpdatedProperty.None, null);
    }

    public void refreshPet(McPetDef.UpdatedProperty key, Dictionary<string, object> obj) {

        McPet mcPet = PlayerDataManager.Instance.PlayerData.CurrentPet;

        int maxLevel = (int)GDSetting.datas["DONKU_LEVEL_MAX"];

        // Experience between this level and the next. At or above maxLevel both thresholds are the
        // same, which gives 0 and a full bar at maxLevel.
        float difference = StaticDataManager.Instance.GetExperience(mcPet.Level >= maxLevel ? maxLevel : mcPet.Level + 1) - StaticDataManager.Instance.GetExperience(mcPet.Level);

        if (difference == 0) {
            setGrownthState(maxLevel, 1);
        }
        else {
            // Example: level 3 needs 100 XP, level 4 needs 250 and the pet has 175, so current is
            // 75, difference is 150, and the bar shows 0.5.
            float current = mcPet.XP - StaticDataManager.Instance.GetExperience(mcPet.Level);
            setGrownthState(mcPet.Level, current / difference);
        }
    }

    public void setGrownthState(int lv, float percentage) {
        petStatus.setGrownthState(lv, percentage, DonkuUIDef.UI_MODE.kUnknown);
    }

    void onClickReduceTimeItem(int idx) {

        selectedItemIdx = idx;
        PlayerData playerData = PlayerDataManager.Instance.PlayerData;
        McPet pet = playerData.CurrentPet;

        // Acts only while ExerciseId is above 0 and ExerciseInstanceId is 0 or less; otherwise the
        // tap does nothing.
        if (pet.ExerciseId > 0 && pet.ExerciseInstanceId <= 0) {
            ItemData item = StaticDataManager.Instance.GetItemData(specicalItemID[idx]);

            HUD sureHud = HUDController.createHUD(string.Empty, String.Format(LanguageMgr.getText("common/alert/112"),
                                                                              string.Format("<color=#ff0000> ${0}</color>", item.Cost), string.Format("<color=#ff0000>{0}</color>", reduceDuration[selectedItemIdx])), HUD.HUDType.kTrueFalse);
            sureHud.push();
            sureHud.OnAlertButtonDidClickEvent += (name, button) => {
                // Only button 1 goes ahead with the purchase; any other button does nothing.
                if (button == 1) {
                    if (playerData.checkEnoughMoney(item.Cost)) {

                        // The balance is checked and paid as special money before the time is
                        // reduced, so a short balance never shortens the exercise.
                        PlayerDataManager.Instance.PlayerData.Pay(McDef.ItemType.kSpecialMoney, item.Cost);
                        McAppController.instance.SEManager.PlaySE("gym_item", false);
                        PlayTimeReduceParticle();
                        // The duration is looked up with selectedItemIdx as it stands when the
                        // purchase is confirmed.
                        pet.ReduceExercuseTime(reduceDuration[selectedItemIdx]);
                    }
                    else {
                        NotificationHelper.Instance.notice("Event/CoinsNotEnoughEvent");
                    }
                }
            };
        }
    }

    private void PlayTimeReduceParticle() {
        FarmFacilityHandler facilityHandler = staticFarm.GetInUseFacilitie();
        // With no facility in use there is nowhere to play the effect, so only an error is logged.
        if (facilityHandler == null) {
            Debug.LogError("facility is null");
            return;
        }

        ParticleSystem sp = facilityHandler.transform.GetComp<ParticleSystem>("eff_time_reduce");
        // Passing true also plays child particle systems.
        sp.Play(true);
    }

    void Update() {

        // Turns the star 1 degree per frame, so its speed follows the frame rate: 60 degrees a
        // second at 60 fps.
        imgStar.rectTransform.Rotate(new Vector3(0, 0, 1));

    }
}
