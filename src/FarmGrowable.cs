/*
 * A planted crop that grows through timed stages. endTime is when the last stage ends; a fresh
 * plant builds it by adding up the stage spans from now. CheckState walks back from endTime to set
 * the stage and schedule alarms, and each alarm calls OnUpdate to refresh the stage, bubble,
 * models and countdown. Register must run before Initialize, which reads parent. Harvesting after
 * harvestTime gives food unless the crop has withered, then replaces the crop with template 903.
 */
using LitJson;
using UnityEngine;
using TMPro;
using System;
using System.Collections.Generic;
using System.Linq;
using Builder;

public class FarmGrowable : MonoBehaviour, IFarmHandler
{
    [NonSerialized]
	DateTime endTime;
    [NonSerialized]
    FarmGrowableState state;
    [NonSerialized]
	TimeSpan nextStageTime;
    [NonSerialized]
    TimeSpan[] stateTimes;
    [NonSerialized]
    bool hasWitherState;

	[NonSerialized] int alarm = -1;
	[NonSerialized] int timeDisplayUpdate = -1;
	[NonSerialized] int showbubble = -1;
	/// <summary>
	/// Holds one scheduler handle per stage: entry i fires at the end of stage i, and zero or less
	/// means nothing is scheduled.
	/// </summary>
	[NonSerialized] int[] alarms;
	
    [NonSerialized]
    CropFoodData farmData;
    [NonSerialized]
    bool timeInitialized;
    [NonSerialized]
    bool shouldUpdate;
	[NonSerialized] int resultItemId;
    [NonSerialized]
    FarmItemInstance parent;
    [NonSerialized]
    GameObject[] appearances;
    [NonSerialized]
    FarmGrowableTemplate template;

	[SerializeField] Transform[] placeHolders;
	[SerializeField] Animator farmAnim;
	[SerializeField] GameObject sprinklePot;
    [SerializeField] GameObject billboardNotify;
    [SerializeField] SpriteRenderer notifyContent;
	[SerializeField] TextMeshPro timeleft;
	
	void IFarmHandler.OnRemove() { }
	public int InteractionsCount {get { return 1;} }
    /// <summary>
    /// With four or more spans the last one is the wither period, so harvest comes earlier. For
    /// example, spans 1h,2h,3h,1h from T give endTime T+7h and harvest at T+6h.
    /// </summary>
    DateTime harvestTime
    {
        get
        {
            if (hasWitherState) return endTime - stateTimes.Last();
            else return endTime;
        }
    }

    public bool Draggable { get { return true; } }
    public bool Removable { get { return true; } }

	void OnDestroy() {
		var scheduler = McScheduler.Instance;
		if (!scheduler) return;
		if (alarms.Length > 0) {
			for (int i = 0; i < alarms.Length; i++)
				scheduler.RemoveHandler(alarms[i]);
		}
		if (timeDisplayUpdate >= 0) scheduler.RemoveHandler(timeDisplayUpdate);
		if (showbubble >= 0) scheduler.RemoveHandler(showbubble);
	}

	public void Initialize(bool firstRun) {

        var now = DateTimeScaler.dateTime;

		template = parent.Template as FarmGrowableTemplate;
		farmData = StaticDataManager.Instance.getFarmData (parent.Template.Id);
        stateTimes = farmData.TimeSpanTimes;
        hasWitherState = stateTimes.Length >= 4;
		alarms = new int[stateTimes.Length];

		// Loaded crops already have endTime and timeInitialized set by OnLoadData, so only a new
		// plant starts its clock here.
		if (!timeInitialized) {	
            endTime = now;
            foreach (var time in stateTimes)
                endTime += time;
		}

        timeInitialized = true;
        CheckState (now);

		// The first tick is set back by the sub-second part of the remaining time. With 10.3 s
		// left, it starts 0.3 s before now and repeats every second.
		timeDisplayUpdate = McScheduler.Instance.ResumeInterval (
			now - new TimeSpan ((endTime - now).Ticks % TimeSpan.TicksPerSecond), 
			TimeSpanAccurate.FromSecond (1),
			TimeDisplay,
            McScheduler.ScheduleFlags.DoNotQueue
		);

        // The bubble shows only once the crop is harvestable and not yet withered.
        billboardNotify.SetActive(DateTimeScaler.dateTime >= harvestTime && (int)state < (int)FarmGrowableState.Wither);
        ChangeAppearance (true);

		TimeDisplay ();

        // food IconName
        string foodIconName = string.Format("f{0:000}", StaticDataManager.Instance.getFoodData(farmData.foodId).ReferenceId);
        notifyContent.sprite = CCSpriteController.Instance.getSpriteByName(foodIconName);

		// Quest and analytics run only for a fresh plant; OnLoadData passes false.
		if (firstRun) {
			Donku.Quest.Controller.QuestManager.Instance.checkQuestCondition(
                (int)DonkuQuestCatagory.FARM_HARVEST,
				PlayerDataManager.Instance.PlayerData.CurrentPet.UID,
				farmData.foodId
			);
			AnalyticsManager.LogAC ("PLAYER_CROP_ITEM", farmData.foodId.ToString ());
			AnalyticsManager.Log ("PLAYER_CROP_ITEM", farmData.foodId.ToString ());
		}
    }

    void OnApplicationPause(bool pause)
    {
        if (!pause) return;
        var now = harvestTime;

        // Two background alarms are set, one at harvest and one an hour later, and each only if
        // its time is still ahead.
        if (DateTimeScaler.dateTime < now)
            DonkuBackgroundAlarm.Instance.SetDonkuAlarmInterval(
                LanguageMgr.getText("common/alert/131/title"),
                LanguageMgr.getText("common/alert/131"),
                (int)TimeSpanAccurate.ToAccurateSecond(now - DateTimeScaler.dateTime), false);
        now += TimeSpanAccurate.FromHour(1);

        if (DateTimeScaler.dateTime < now)
            DonkuBackgroundAlarm.Instance.SetDonkuAlarmInterval(
                LanguageMgr.getText("common/alert/136/title"),
                LanguageMgr.getText("common/alert/136"),
                (int)TimeSpanAccurate.ToAccurateSecond(now - DateTimeScaler.dateTime), false);
    }

    void CheckState(DateTime now)
    {
        var time = endTime;
        
        // Walking from the last stage back, time is the end of stage i. A finished stage raises
        // state to at least i+1 and never lowers it. With spans 1h,2h,3h from T and now T+4h, i=2
        // (T+6h) gets an alarm and i=1 (T+3h) sets state 2.
        for(int i = stateTimes.Length - 1; i >= 0; i--)
        {
            if(time <= now)
            {
                if ((int)state < i + 1)
                    state = (FarmGrowableState)(i + 1);
            }
            else
            {
                // Already-scheduled alarms are kept; ReduceTime zeroes them to force new ones.
                if (alarms[i] <= 0)
                    alarms[i] = McScheduler.Instance.SetAlarm(time, OnUpdate, McScheduler.ScheduleFlags.None);
            }
            time -= stateTimes[i];
        }
    }
	
	public void Harvest()
	{
        if (harvestTime > DateTimeScaler.dateTime)
            return;

        // A withered crop yields nothing but is still cleared and replaced.
        if ((int)state < (int)FarmGrowableState.Wither)
        {
            AchievementController.Instance.DoAcheivement((int)AchievementController.AchievementCatagory.KAchCatagoryCropFood, 0, 
                farmData.foodId, 1f);
            Donku.Quest.Controller.QuestManager.Instance.checkQuestCondition((int)DonkuQuestCatagory.EAT,
                PlayerDataManager.Instance.PlayerData.CurrentPet.UID, farmData.foodId);
            PlayerInventory.Instance.AddItem(farmData.foodId, farmData.Amount);
            BuffResult buff = PlayerDataManager.Instance.PlayerData.CurrentPet.CalcAttribute(farmData.BuffAttribute);
            ShowGetItemParticle(buff);
        }

        var farmManager = parent.farmManager as FarmManager;
        parent.Replace(903);

		farmManager.UpdateWaterAmount ();
        McAppController.instance.SEManager.PlaySE("pick", false);
	}

    public void OnUpdate()
    {
        var now = DateTimeScaler.dateTime;
        // Taken before CheckState, so this reflects the time and not the stage.
        var wasHarvest = now >= harvestTime;

        CheckState(now);

        billboardNotify.SetActive(wasHarvest && (int)state < (int)FarmGrowableState.Wither);
        ChangeAppearance(false);

        // Once harvestable, the one-second countdown is stopped.
        if (wasHarvest && timeDisplayUpdate >= 0)
        {
            McScheduler.Instance.RemoveHandler(timeDisplayUpdate);
            timeDisplayUpdate = -1;
        }

        TimeDisplay();
    }

    void ChangeAppearance(bool firstRun)
    {
        // On later updates in the Harvest stage the sound plays and the current models are kept;
        // only initialization rebuilds them.
        if(state == FarmGrowableState.Harvest)
        {
            McAppController.instance.SEManager.PlaySE("crop_ready", true);
            Debug.Log("Harvest Stage");
			if (!firstRun)
			    return;
        }

        // Old models are destroyed and the array is reused, with one slot per placeholder
        // allocated once.
        if (appearances != null) {
			foreach (var go in appearances) {
				if (go)
					Destroy (go);
			}
			Array.Clear (appearances, 0, appearances.Length);
		} else { 
			appearances = new GameObject[placeHolders.Length];
		}

        shouldUpdate = false;
        GameObject growElement;

        // A missing template or prefab leaves the placeholders empty.
        var statePrefab = template ? template.GetStatePrefab((int)state) : null;
        if (!statePrefab) {
            Debug.LogWarning ("No Farm Prefab!");
            return;
        }
        // Stage 0 plays no animation; initialization uses the immediate trigger so loaded crops
        // skip the grow transition.
        if ((int)state != 0) farmAnim.SetTrigger (firstRun ? "grow_immed" : "grow");

        for (int i = 0, e = placeHolders.Length; i < e; i++) {
            growElement = Instantiate (statePrefab);
            growElement.transform.SetParent (placeHolders [i], false);
            appearances [i] = growElement;
        }
    }

	TouchHandledState OnHit(RaycastHit hit, int touchId, TouchState touchState) {
		if (!parent) return TouchHandledState.NonBlocked;
		if (touchState == TouchState.StartTouch) {
			OnClick ();
			return TouchHandledState.Handled;
		}
		return TouchHandledState.NonBlocked;
	}
    
    void TimeDisplay()
    {
        var time = harvestTime - DateTimeScaler.dateTime;
        // Hours come from TotalHours, so 26 h 5 m 9 s shows "26:05:09", and a negative remainder
        // blanks the text.
        timeleft.text = time < TimeSpan.Zero ? string.Empty :
            string.Format("{0:00}:{1:00}:{2:00}", Math.Floor(time.TotalHours), time.Minutes, time.Seconds);
    }

    public void OnLoadData (JsonData data)
	{
		// Missing fields fall back to 0 for both time and stage.
		endTime = DateTimeHelper.FromUnixTime (data.GetChild("endTime").AsDouble(0.0));
        state = (FarmGrowableState)data.GetChild("state").AsInt32(0);
        timeInitialized = true;
        // Passing false skips the quest and analytics calls; timeInitialized keeps the loaded
        // endTime.
        Initialize(false);
    }

    public void OnSaveData (JsonData data)
	{
		data ["endTime"] = DateTimeHelper.ToUnixTimeFloat (endTime);
        data["state"] = (int)state;
    }

    public string GetInteractionName(int id)
    {
        switch (id)
        {
		case 0:
            return "@icon=UI/UI03_home/ui_home_water";
        }
        throw new System.InvalidOperationException("Invalid interaction ID");
    }

    public bool GetInteractionEnabled(int id)
    {
        switch (id)
        {
        case 0:
            // The action is enabled once the Harvest stage is reached or harvest time has passed,
            // but only after the timing is set up.
            return timeInitialized && (state == FarmGrowableState.Harvest || harvestTime <= DateTimeScaler.dateTime);
        }
        throw new System.InvalidOperationException("Invalid interaction ID");
    }

    public void Interact(int id)
    {
		switch (id) {
		case 0:
			Harvest ();
			break;
		default:
			throw new System.InvalidOperationException ("Invalid interaction ID");
		}
    }

    public void Register (FarmItemInstance instance) {
        parent = instance;
		// The bubble's collider is the tap target for this crop.
		parent.farmManager.RayCastCamera.RegisterTarget(billboardNotify.GetComponent<Collider>(), OnHit, null, 0);
    }

	public bool OnClick() {
		if (!parent) return true;
		if (parent.farmManager.CreateMode) return true;
		
		// Before harvest, a tap shows the bubble for 2 s, and a repeated tap cancels the pending
		// hide and restarts it. The hide leaves the bubble up if the crop became harvestable
		// meanwhile, unless it withered.
		if (harvestTime > DateTimeScaler.dateTime) {
			billboardNotify.SetActive(true);
            McScheduler scheduler = McScheduler.Instance;
            if (showbubble >= 0) scheduler.RemoveHandler(showbubble);
            showbubble = scheduler.SetTimeout(TimeSpanAccurate.FromSecond(2), () => {
				var dt = DateTimeScaler.dateTime;
                if (dt < harvestTime || state == FarmGrowableState.Wither)
					billboardNotify.SetActive (false);
				showbubble = -1;
			}, McScheduler.ScheduleFlags.None);
			return true;
		}

		Harvest ();
		return true;
	}

	public void ReduceTime(TimeSpan time) {
        var now = DateTimeScaler.dateTime;
		// The cut is held between zero and the time left until harvest. With 30 min left, a 1 h
		// reduction removes 30 min, so the crop cannot skip into the wither stage.
		time = Compare.Clamp (time, TimeSpan.Zero, harvestTime - now);
		endTime -= time;
		var scheduler = McScheduler.Instance;
		// All stage alarms are dropped and zeroed so that CheckState in OnUpdate reschedules them
		// at the shifted times.
		for (int i = 0; i < alarms.Length; i++) {
			if (alarms[i] > 0) scheduler.RemoveHandler(alarms[i]);
			alarms[i] = 0;
		}
		OnUpdate();
		parent.farmManager.Save ();
	}

    void ShowGetItemParticle(BuffResult buff)
    {
        if (HomeLayer.instance != null)
        {
            // The effect shows only in the farm or grow-farm modes, with the food drop appended
            // after the buff drops.
            if (GameWorld.Instance.CurGameMode == GameWorld.GameMode.kGameModeFarm || GameWorld.Instance.CurGameMode == GameWorld.GameMode.kGameModeGrowFarm)
            {
                DropItemData2D foodData = new DropItemData2D(farmData.foodId, farmData.Amount, Vector2.zero);
                List<DropItemData2D> attributes = DropItemMgr.CreateDropItemData(buff).Cast<DropItemData2D>().ToList();
                attributes.Add(foodData);
                HomeLayer.instance.ShowDropItem(transform.position, attributes);
            }
        }
    }
}
