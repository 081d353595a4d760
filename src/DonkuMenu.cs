/*
 * Runs the farm's pop-out menu: a background panel and six shortcut buttons that grow in and
 * shrink away with DOTween, toggled by the menu button. Awake finds every child, wires the click
 * handlers and subscribes to profile changes, and OnDestroy removes that subscription. The
 * profile, setting and achievement buttons push a HUD and then close the menu through updateState,
 * while the running and selfie buttons switch scenes. curShowingState is the only guard between
 * show and hide: show sets it to showing and then to show, and hide changes it only after the last
 * button has shrunk.
 */
using UnityEngine;
using Donku.Quest.Controller;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.UI;

public class DonkuMenu : FensalixUIBaseObject, IToggleableLayer {
    private McButton btnMenu;
    private McButton btnProfile;
    private McButton btnRunning; 
    private McButton btnselfie;  
    private McButton btnSetting;
    private McButton btnAchieve;
    private McButton btnAR;

    private Image imgBg;
    private DonkuUIDef.ShowingState curShowingState;

    // Use this for initialization
    private void Awake () {
        this.imgBg = this.GetComp<Image>("Bg");
        this.btnMenu = this.GetComp<McButton>("BtnMenu");
        this.btnProfile = this.GetComp<McButton>("BtnProfile");
        this.btnRunning = this.GetComp<McButton>("BtnRunning");
        this.btnselfie = this.GetComp<McButton>("BtnCamera");
        this.btnSetting = this.GetComp<McButton>("BtnSetting");
        this.btnAchieve = this.GetComp<McButton>("BtnAchieve");
        this.btnAR = this.GetComp<McButton>("BtnAR");

        // A click while the panel is still growing reaches show(), which returns early, so it has
        // no effect; a click during hide still sees the state hide has not changed yet, so hide
        // starts again.
        this.btnMenu.AddOnClickListener((FENSALIXButtonBase a) => {
            this.updateState();
        });
        this.btnProfile.AddOnClickListener((FENSALIXButtonBase a) => {
            // The HUD is filled before it is pushed so it opens with current data; later profile
            // changes reach it through reload.
            ProfileHUD hud = (ProfileHUD)HUDController.createHUD(string.Empty, string.Empty, "ProfileHUD", HUD.HUDType.kTrueFalse);
            this.updateProfileHUD(hud);
            HUDController.Instance.pushHUD(hud);
            this.updateState();
        });
        this.btnRunning.AddOnClickListener((FENSALIXButtonBase a) => {
            SceneManager.Instance.replaceScene("CounterScene");
        });
        this.btnselfie.AddOnClickListener((FENSALIXButtonBase a) => {
            // Without camera permission an alert is shown instead; only its button index 1 asks
            // the native side for access, passing the scene to open afterwards.
            if (NativeUtils.hasAuthorizeCamera())
            {
                SceneManager.Instance.replaceScene("SelfieScene");
            }
            else
            {
                HUD contrainer = HUDController.createHUD(string.Empty, LanguageMgr.getText("common/alert/148"), HUD.HUDType.kTrueFalse);
                contrainer.OnAlertButtonDidClickEvent += (HUD name, int button) => {
                    if (button == 1)
                    {
                        NativeUtils.OpenCameraAuth("SelfieScene");
                    }
                };
                contrainer.push();
            }
        });
        this.btnSetting.AddOnClickListener((FENSALIXButtonBase a) => {
            HUDController.Instance.pushHUD("SettingHUD");
            this.updateState();
        });
        this.btnAchieve.AddOnClickListener((FENSALIXButtonBase a) => {
            HUDController.Instance.pushHUD("AcheivementListHUD");
            this.updateState();
        });
        // Unlike the other HUD buttons, this one plays a click sound and leaves the menu open.
        this.btnAR.AddOnClickListener((FENSALIXButtonBase a) => {
            McAppController.instance.SEManager.PlaySE("button_click");
            HUDController.Instance.pushHUD("ShareHUD");
        } );
        // The matching removal is in OnDestroy; both must stay so the profile object does not keep
        // calling reload on a destroyed menu.
        PlayerDataManager.Instance.PlayerProfile.OnPlayerProfileChangedEvent += this.reload;
    }

    void reload() {
        // Refreshes only a ProfileHUD that HUDController already holds; when none is found,
        // nothing is created.
        ProfileHUD hud = (ProfileHUD)HUDController.Instance.findHUD<ProfileHUD>();
        if(hud != null) {
            this.updateProfileHUD(hud);
        }
    }

    void updateProfileHUD(ProfileHUD hud) {
        float bmi = Utils.calculateBMI(PlayerDataManager.Instance.PlayerProfile.Weight, PlayerDataManager.Instance.PlayerProfile.Height);
        string bmiRange = LanguageMgr.getText(Utils.BMIRange(bmi)).ToUpper();
        hud.setName(PlayerDataManager.Instance.PlayerProfile.Name);
        // AgeGroup equal to 18 picks the child title and any other value the adult one; Sex equal
        // to 1 picks male and any other value female.
        hud.setTitles(PlayerDataManager.Instance.PlayerProfile.AgeGroup == 18 ? LanguageMgr.getText("common/profile/agegroup/child") : LanguageMgr.getText("common/profile/agegroup/adult")
            , PlayerDataManager.Instance.PlayerProfile.Sex == 1 ? LanguageMgr.getText("common/profile/male") : LanguageMgr.getText("common/profile/female")
            , bmiRange);
        // {5:0.##} prints BMI with at most two decimals and no trailing zeros: 22.857 becomes
        // 22.86 and 22.0 becomes 22. The (int) cast on TotalDays truncates, so 3.9 days since
        // CreateDate shows 3.
        hud.setContent(string.Format("{0} :  {1} \n{2} :  {3} \n{4}:  {5:0.##} \n{6}:  {7} \n{8}:  {9}\n{10} :  {11}\n{12} :  {13}\n{14} :  {15} "
            , LanguageMgr.getText("common/profile/height"), PlayerDataManager.Instance.PlayerProfile.Height
            , LanguageMgr.getText("common/profile/weight"), PlayerDataManager.Instance.PlayerProfile.Weight
            , LanguageMgr.getText("common/profile/body_mass_index"), bmi
            , LanguageMgr.getText("common/profile/total_steps"), PlayerDataManager.Instance.PlayerProfile.TotalStepCount
            , LanguageMgr.getText("common/profile/total_distance"), PlayerDataManager.Instance.PlayerProfile.TotalRun
            , LanguageMgr.getText("common/profile/total_calories_burns"), PlayerDataManager.Instance.PlayerProfile.TotalCaloriesBurned
            , LanguageMgr.getText("common/profile/total_play_date"), (int)((System.DateTime.UtcNow - PlayerDataManager.Instance.PlayerProfile.CreateDate).TotalDays)
            , LanguageMgr.getText("common/totalrased"), PlayerDataManager.Instance.PlayerData.PetList.Count));
    }


    private void OnDestroy() {
        PlayerDataManager.Instance.PlayerProfile.OnPlayerProfileChangedEvent -= this.reload;
    }

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    void updateState() {
        if(curShowingState == DonkuUIDef.ShowingState.show) {
            this.hide();
        } else {
            this.show();
        }
    }

    public void show() {
        // Outside farm mode the call does nothing and the state stays as it was.
        if(GameWorld.Instance.CurGameMode != GameWorld.GameMode.kGameModeFarm) {
            return;
        }

        if (this.curShowingState == DonkuUIDef.ShowingState.showing || 
            this.curShowingState == DonkuUIDef.ShowingState.show) {
            return;
        }
        // Killing the running tweens first stops a half-finished hide from fighting the new scale
        // animations.
        this.imgBg.rectTransform.DOKill();
        this.btnProfile.rectTransform.DOKill();
        this.btnRunning.rectTransform.DOKill();
        this.btnSetting.rectTransform.DOKill();
        this.btnselfie.rectTransform.DOKill();
        this.btnAchieve.rectTransform.DOKill();
        this.btnAR.rectTransform.DOKill();

        this.curShowingState = DonkuUIDef.ShowingState.showing;

        // The button tweens all start when the background starts, so their 0.1 to 0.6 s durations
        // stagger their arrival: Profile, Running, selfie, Achieve, AR, then Setting. The state
        // becomes show only when the 0.7 s elastic background tween completes.
        this.imgBg.rectTransform.DOScaleY(1f, 0.7f).SetEase(Ease.OutElastic).OnStart(() => {
            this.btnProfile.rectTransform.DOScale(1f, 0.1f).SetEase(Ease.InExpo);
            this.btnRunning.rectTransform.DOScale(1f, 0.2f).SetEase(Ease.InExpo);
            this.btnselfie.rectTransform.DOScale(1f, 0.3f).SetEase(Ease.InExpo);
            this.btnAchieve.rectTransform.DOScale(1f, 0.4f).SetEase(Ease.InExpo);
            this.btnAR.rectTransform.DOScale(1f, 0.5f).SetEase(Ease.InExpo);
            this.btnSetting.rectTransform.DOScale(1f, 0.6f).SetEase(Ease.InExpo);
        }).OnComplete(()=> {
            this.curShowingState = DonkuUIDef.ShowingState.show;
    });
    }

    /// <summary>
    /// There is no state check here, so this can cut off a show in progress; the DOKill calls stop
    /// its tweens.
    /// </summary>
    public void hide() {
        this.imgBg.rectTransform.DOKill();
        this.btnProfile.rectTransform.DOKill();
        this.btnRunning.rectTransform.DOKill();
        this.btnSetting.rectTransform.DOKill();
        this.btnselfie.rectTransform.DOKill();
        this.btnAchieve.rectTransform.DOKill();
        this.btnAR.rectTransform.DOKill();

        // The buttons start shrinking 0.15 s after the background, in the reverse of the show
        // order. The true argument makes that delay ignore Time.timeScale.
        this.imgBg.rectTransform.DOScaleY(0f, 0.64f).SetEase(Ease.InBack).OnStart(() => {
            DOVirtual.DelayedCall(0.15f, () => {
                this.btnSetting.rectTransform.DOScale(0f, 0.1f).SetEase(Ease.InExpo); ;
                this.btnAR.rectTransform.DOScale(0f, 0.2f).SetEase(Ease.InExpo);
                this.btnAchieve.rectTransform.DOScale(0f, 0.3f).SetEase(Ease.InExpo); ;
                this.btnselfie.rectTransform.DOScale(0f, 0.4f).SetEase(Ease.InExpo);
                this.btnRunning.rectTransform.DOScale(0f, 0.5f).SetEase(Ease.InExpo);
                // Profile has the longest duration, so it completes about 0.75 s after hide starts
                // (0.15 + 0.6). Its completion marks the menu hidden, after the 0.64 s background
                // tween has already ended.
                this.btnProfile.rectTransform.DOScale(0f, 0.6f).SetEase(Ease.InExpo).OnComplete(()=> {
                    this.curShowingState = DonkuUIDef.ShowingState.hidden;                        
                    }); ;
            }, true);
        });
    }

}
