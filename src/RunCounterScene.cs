/*
 * Step-counter screen: a tap starts the native step service and a one-second interval that polls
 * it in updateView, which turns steps into distance, calories and pet weight loss and writes the
 * result texts. Each new nonzero step count keeps isRunning on for about a second, and while it is
 * on Update spins the planet and shows the pet moving. Back and Reset both save the record and
 * stop the service; Reset also returns the screen to its tap-to-start state.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LitJson;
using Random = UnityEngine.Random;

public class RunCounterScene : FENSALIXScene, IPointerDownHandler
{
    private UICustomButtonBase btnBack;
    private UICustomButtonBase btnReset;
    private Toggle tgStart;
    private RectTransform resultNode;
    private Text txtTimer;
    private Text txtTotalStep;
    private Text txtTotalDistance;
    private Text txtVelocity;
    private Text txtTotalCaloriesBurned;
    private Transform donkuAllocateTf;
    
    private RuntimeDonku curPet;
    private Transform plant;
    private bool isRunning;
    /// <summary>
    /// Seconds of running animation left; StepCounterDidChanged tops it up and Update counts it
    /// down.
    /// </summary>
    private float runningcounter = 1;

    private Image imgStart;
    private int prevSteps;
    private int timerid = -1;
    private Text txtRemark;
    private Text txtTips;

    private float lastCalorise;
    private float lastVelocity;
    private float lastDistance;

    public override void onSceneLoaded(Dictionary<string, object> data)
    {
        
    }

    // Use this for initialization
    void Awake()
    {
        base.Awake();
        imgStart = GetComp<Image>("Start");
        resultNode = GetComp<RectTransform>("Result");
        
        plant = GameObject.Find("donku_planet").GetComponent<Transform>();
        donkuAllocateTf = GameObject.Find("Container").GetComponent<Transform>();
        
        txtTimer = GetComp<Text>("TimerNode/Text");
        
        txtTotalStep = GetComp<Text>("Result/Step/Text");
        txtTotalDistance = GetComp<Text>("Result/Distance/Text");
        txtVelocity = GetComp<Text>("Result/Speed/Text");
        txtTotalCaloriesBurned = GetComp<Text>("Result/Calories/Text");

        txtTips = GetComp<Text>("txtTips");

        btnBack = GetComp<UICustomButtonBase>("BtnBack");
        btnBack.SetOnClickCallback(delegate()
        {
            StepCounterController.Instance.saveRecord();
            DonkuRunnerNative.Instance.StopService();
            SceneManager.Instance.backScene();
        });
        
        btnReset = GetComp<UICustomButtonBase>("BtnReset");
        btnReset.SetOnClickCallback(delegate()
        {
            StepCounterController.Instance.saveRecord();
            DonkuRunnerNative.Instance.StopService();
            isRunning = false;
            prevSteps = 0;
            lastCalorise = 0;
            UpdateHandle(false);
        });

        txtRemark = GetComp<Text>("TxtRemark");
        
        // Disabled for this scene and re-enabled in OnDestroy.
        UiParticleMgr.instance.enabled = false;
    }
    
    // Use this for initialization
    void Start()
    {
        McPet pet = PlayerDataManager.Instance.PlayerData.CurrentPet;
        curPet = DonkuFactory.createDonku(pet, requireAi: true);
        curPet.gameObject.transform.SetParent(donkuAllocateTf, false);
        
        // On devices without support, the start image and reset button are hidden and
        // OnPointerDown does nothing, so the interval is never started.
        if (!DonkuRunnerNative.Instance.IsSupport)
        {
            var hud = HUDController.createHUD(string.Empty, LanguageMgr.getText("common/alert/125"), HUD.HUDType.kConfirm);
            HUDController.Instance.pushHUD(hud, true);
            txtTips.text = LanguageMgr.getText("common/alert/125");
            resultNode.gameObject.SetActive(false);
            imgStart.gameObject.SetActive(false);
            btnReset.gameObject.SetActive(false);
        }
        else
        {
            UpdateHandle(false);
        }

        txtRemark.text = LanguageMgr.getText("common/alert/139");
        txtRemark.gameObject.SetActive(false);
        McAppController.instance.BGMManager.LoopBGMSimple(3);
        InitLang();
    }
    
    void InitLang()
    {
        // Uses the language-suffixed sprite when one exists, else the unsuffixed one.
        if(CCSpriteController.Instance.CheckNameExist("ui_title_TAP_TO_START" + LanguageMgr.getSuffix()))
            imgStart.sprite = CCSpriteController.Instance.getSpriteByName("ui_title_TAP_TO_START" + LanguageMgr.getSuffix());
        else
            imgStart.sprite = CCSpriteController.Instance.getSpriteByName("ui_title_TAP_TO_START");

    }
    
    // Update is called once per frame
    void Update()
    {
        if (isRunning)
        {

            runningcounter -= Time.deltaTime;
            if (runningcounter <= 0)
            {
                isRunning = false;
                curPet.DisplayNew.displayMove(false);
            }

            // Rotation is per frame, not per second: 2 degrees on X each frame while running.
            plant.Rotate(2f,0f,0);
            
        }
        
        Camera.main.transform.Rotate(0,-0.02f,0);

    }

    
    public void DistanceDidChange(int stepCount, float burn, float distance, float totalUseTime)
    {
        // Zero time is replaced by 1 to avoid dividing by zero; speed is distance × 1000 ÷ time,
        // so 0.5 and 250 give 2.00.
        totalUseTime = totalUseTime == 0 ? 1 : totalUseTime;
        txtVelocity.text = string.Format("{0:0.00} <color=#ffff00>{1}</color>", distance / totalUseTime * 1000, LanguageMgr.getText("common/ms"));
        txtTotalStep.text = string.Format("{0:0} <color=#ffff00>{1}</color>", stepCount, LanguageMgr.getText("common/steps"));
        txtTotalCaloriesBurned.text = string.Format(" <size=24>{0}</size> \n {1:0.00} <color=#ffff00>{2}</color>", LanguageMgr.getText("common/profile/total_calories_burns"), burn, LanguageMgr.getText("common/kcal"));
        txtTotalDistance.text = string.Format("{0:0.00} <color=#ffff00>{1}</color>", distance, LanguageMgr.getText("common/km"));
        
        // Because of the substitution above, a zero time shows as 00:01 here; UpdateHandle(false)
        // then calls DurationDidChanged(0) to show 00:00.
        DurationDidChanged(totalUseTime);
    }

    public void StepCounterDidChanged(int stepCount)
    {
        txtTotalStep.text = string.Format("{0} <color=#ffff00>{1}</color>", stepCount, LanguageMgr.getText("common/steps"));

        if (stepCount > 0)
        {
            isRunning = true;
            // The counter never exceeds 1, so this resets it to a full second: 0.3 or −0.05 left
            // both become 1.
            runningcounter = Math.Max(runningcounter, 1f);
            curPet.DisplayNew.displayMove(true);
        }
    }

    public void DurationDidChanged(float value)
    {
        Debug.LogFormat("{0} / {1} / {2}", value, Mathf.FloorToInt(value / 60), value % 60);
        
        // Whole minutes, then the remaining seconds: 125 gives 02:05.
        txtTimer.text = string.Format("{0:00}:{1:00}", Mathf.FloorToInt(value / 60), value % 60);
       
    }

    private void OnDestroy()
    {
        UiParticleMgr.instance.enabled = true;
        McScheduler.Instance.RemoveHandler(timerid);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (DonkuRunnerNative.Instance.IsSupport)
        {
            DonkuRunnerNative.Instance.StartService();
            UpdateHandle(true);
        }
    }

    private void UpdateHandle(bool start)
    {
        if (start)
        {
            resultNode.gameObject.SetActive(true);
            imgStart.gameObject.SetActive(false);
            txtTips.gameObject.SetActive(false);
            
            // The guard keeps repeated taps from stacking intervals; updateView runs once right
            // away so the texts don't wait a second.
            if (timerid < 0)
            {
                timerid = McScheduler.Instance.SetInterval(TimeSpanAccurate.FromSecond(1), updateView, McScheduler.ScheduleFlags.DoNotQueue);
                updateView();
            }
        }
        else
        {
            resultNode.gameObject.SetActive(false);
            imgStart.gameObject.SetActive(true);
            txtTips.gameObject.SetActive(true);
            // Random.Range with ints excludes the upper bound, so the tip key ends in 1, 2 or 3.
            txtTips.text = LanguageMgr.getText("run/ui/tips" + Random.Range(1, 4));
            DistanceDidChange(0, 0, 0, 0);
            DurationDidChanged(0);
            if (timerid >= 0)
            {
                McScheduler.Instance.RemoveHandler(timerid);
                timerid = -1;
            }
            curPet.DisplayNew.displayMove(false);

        }
    }

    public void updateView()
    {
        if (DonkuRunnerNative.Instance.IsStarted)
        {
            long time = DonkuRunnerNative.Instance.Duration / 1000;
            int steps = DonkuRunnerNative.Instance.Steps;
            float dist = DonkuRunnerNative.Instance.Distance;
	            
            PlayerProfile profile = PlayerDataManager.Instance.PlayerProfile;
            // Distance is steps × Height ÷ 100 ÷ 1000 ÷ 2: 1000 steps with Height 170 give 0.85,
            // the value shown with the km label.
            var distance = steps* profile.Height / 100f / 1000f / 2;
	            
            // Step text, calories and distance refresh only when the step count changes; the timer
            // text refreshes on every tick.
            if (prevSteps != steps)
            {
                StepCounterDidChanged(steps);
                prevSteps = steps;


                float burn = MovmentAnalyzer.calculateBurnCalories(profile.Weight, profile.Height, profile.AgeGroup, profile.Sex, time / 3600f, distance * 1000f / time);
                // While lastCalorise is 0 (at start or after Reset), a reading only sets the
                // baseline; later readings take the burn increase divided by 1500 off the pet's
                // weight, so 10 then 13 removes 0.002.
                if (lastCalorise != 0)
                {
                    float dburn = burn - lastCalorise;
                    PlayerDataManager.Instance.PlayerData.CurrentPet.Weight -= dburn / 1500;
                    lastCalorise = burn;
                }
                else
                {
                    lastCalorise = burn;
                }
                DistanceDidChange(steps, lastCalorise, distance, time);
            }
            
            DurationDidChanged(time);
        }
    }
}
