/*
 * Makes a farm facility clickable and tracks the pets (donkus) using it. A click runs OnClick,
 * then GetInteractionEnabled, then Use, which checks the pet's growth stage and the facility's
 * dependencies. Use may switch scene; otherwise it starts the exercise through StaticFarmManager
 * or GameWorld. Pets that join pass through PreRegister and OnUse, which record their UID, set
 * animator flags and reserve a position slot, and OnReset undoes this. The in-use UIDs are saved
 * to and loaded from JSON, and a one-second scheduler interval shows the shortest remaining
 * exercise time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Builder;
using Donku.Quest.Controller;
using UnityEngine;

public class FarmFacilityHandler : MonoBehaviour
    , IFarmHandler
{
    public Transform target;
    [SerializeField]
    private Transform[] targets;
    public Animator facilityAnimator;
    protected FarmFacilityTempate facilityTemplate;
    [SerializeField]
    protected string interactName = "Use";
    [SerializeField]
    protected int templateId;
    [SerializeField]
    protected bool allowUsingWhenSlept = true;
    [SerializeField]
    protected GameObject pointer;
    [SerializeField]
    protected TextMesh timeLeftDisplay;
    [SerializeField]
    protected bool stayOnBesideWhenUse;

    protected FarmItemInstance parent;
    protected StaticFarmManager staticParent;
    private GameWorld gameWorld;
    protected Facility facility;
    protected bool isUsing;
    /// <summary>
    /// donkus and donkuAnims keep OnUse and OnReset from acting twice for the same pet or animator;
    /// inUseDonkus holds pet UIDs and is what gets saved and what Draggable counts.
    /// </summary>
    protected readonly HashSet<DonkuCommonBehavior> donkus = new HashSet<DonkuCommonBehavior>();
    protected readonly HashSet<AnimatorController> donkuAnims = new HashSet<AnimatorController>();
    protected readonly HashSet<int> inUseDonkus = new HashSet<int>();
    /// <summary>
    /// Slots move from freeTargetSlots to inuseTargetSlots (keyed by pet UID) in OnUse and back in
    /// ResetInUseDonku.
    /// </summary>
    protected readonly HashSet<Transform> freeTargetSlots = new HashSet<Transform>();
    protected readonly Dictionary<int, Transform> inuseTargetSlots = new Dictionary<int, Transform>();
    private McPet selectedCountDownPet;
    /// <summary>
    /// A value &lt;= 0 means no interval is registered, and UnregisterCountDown returns early in
    /// that case.
    /// </summary>
    private int updateTimeScheduler = -1;

    /// <summary>
    /// Interface calls forward to the protected virtual LoadData and SaveData so subclasses can
    /// extend persistence.
    /// </summary>
    void IFarmHandler.OnLoadData(LitJson.JsonData data)
    {
        LoadData(data);
    }

    void IFarmHandler.OnSaveData(LitJson.JsonData data)
    {
        SaveData(data);
    }

    protected GameWorld GameWorld
    {
        get
        {
            if (!gameWorld)
            {
                gameWorld = GameWorld.Instance;
            }

            return gameWorld;
        }
    }

    public Facility Facility
    {
        get
        {
            // Resolved lazily and cached. It stays null while neither template is available, and
            // Initialize clears it so it is looked up again after the template changes.
            if (facility == null)
            {
                if (facilityTemplate)
                {
                    facility = StaticDataManager.Instance.getFacilityData(facilityTemplate.Id);
                }
                else if (parent && parent.Template)
                {
                    facility = StaticDataManager.Instance.getFacilityData(parent.Template.Id);
                }
            }

            return facility;
        }
    }

    /// <summary>
    /// This should not be used to check for farm data but for other purposes!
    /// </summary>
    public HashSet<int> InUseDonkus
    {
        get
        {
            return inUseDonkus;
        }
    }

    /// <summary>
    /// Get template for Serialization
    /// </summary>
    public FarmItemTemplate template
    {
        get
        {
            // Falls back to the parent's template, so a parent is needed whenever facilityTemplate
            // is unset.
            return facilityTemplate ? facilityTemplate : parent.Template;
        }
    }

    public FarmItemInstance Parent
    {
        get
        {
            return parent;
        }
    }

    public virtual bool IsUsing
    {
        get
        {
            return isUsing;
        }

        protected set
        {
            isUsing = value;
            if (facilityAnimator)
            {
                facilityAnimator.SetBool("use", isUsing);
            }
        }
    }

    public int UsingCount
    {
        get
        {
            return inUseDonkus.Count;
        }
    }

    public bool IsDonkuUsing(int donkuId)
    {
        return inUseDonkus.Contains(donkuId);
    }

    public bool StayOnBesideWhenUse
    {
        get
        {
            return stayOnBesideWhenUse;
        }
    }

    public Coordinate2D triggerMin
    {
        get
        {
            // The corner comes from the template's triggered region for the parent's quadrant, or
            // else from parent.coord minus or plus one, and is then mapped through the parent's
            // TransformCoord; both trigger properties need a parent.
            return parent.TransformCoord((facilityTemplate ? facilityTemplate.GetTriggeredRegion(parent.Quadrant).min : parent.coord - 1));
        }
    }

    public Coordinate2D triggerMax
    {
        get
        {
            return parent.TransformCoord((facilityTemplate ? facilityTemplate.GetTriggeredRegion(parent.Quadrant).max : parent.coord + 1));
        }
    }

    public int InteractionsCount
    {
        get
        {
            return 1;
        }
    }

    /// <summary>
    /// target and targets go into one set, so a transform listed in both counts as a single slot.
    /// </summary>
    protected virtual void Awake()
    {
        if (target)
        {
            freeTargetSlots.Add(target);
        }

        freeTargetSlots.UnionWith(targets);
    }

    /// <summary>
    /// Get donku position slot.
    /// A donku already in use keeps its slot, otherwise the first free slot is returned.
    /// </summary>
    /// <param name="uid"></param>
    /// <returns></returns>
    public virtual Transform GetTargetPosition(int uid)
    {
        Transform pos;
        if (inuseTargetSlots.TryGetValue(uid, out pos))
        {
            return pos;
        }

        // This only picks a free slot without reserving it; the reservation happens in OnUse.
        if (freeTargetSlots.Count > 0)
        {
            return freeTargetSlots.First();
        }

        // When every slot is taken, target is returned only if no targets array entries exist;
        // otherwise the facility's own transform is used.
        if (targets == null || targets.Length == 0)
        {
            if (target)
            {
                return target;
            }
        }

        return transform;
    }

    #region IFarmHandler Support

    /// <summary>
    /// Only interaction id 0 exists, matching InteractionsCount, and any other id throws. It is
    /// refused when the current pet's growth stage is not allowed, or while the pet sleeps if
    /// allowUsingWhenSlept is false.
    /// </summary>
    public virtual bool GetInteractionEnabled(int id)
    {
        switch (id)
        {
            case 0:
                {
                    var pet = PlayerDataManager.Instance.PlayerData.CurrentPet;
                    if (!IsAllowed(pet.growthState))
                    {
                        return false;
                    }

                    if (!allowUsingWhenSlept && pet.IsSleeped)
                    {
                        return false;
                    }

                    return true;
                }
        }

        throw new ArgumentException("Invalid ID");
    }

    public string GetInteractionName(int id)
    {
        switch (id)
        {
            case 0:
                return interactName;
        }

        throw new ArgumentException("Invalid ID");
    }

    public void Interact(int id)
    {
        switch (id)
        {
            case 0:
                {
                    Use();
                    return;
                }
        }

        throw new ArgumentException("Invalid ID");
    }

    #endregion

    public virtual void Initialize(bool firstRun)
    {
        if (!gameWorld)
        {
            gameWorld = GameWorld.Instance;
        }

        // If it has parent, register the countdown for a working donku
        if (parent)
        {
            // Parented facilities take their template from the parent and copy its id into
            // templateId, which FindCountDownPet matches against each pet's ExerciseId.
            facilityTemplate = parent.Template as FarmFacilityTempate;
            templateId = facilityTemplate.Id;

            var pet = PlayerDataManager.Instance.PlayerData.CurrentPet;
            // The countdown starts here when this is template 901 or the current pet's exercise,
            // and that pet still has a positive EndExerciseTime.
            if (templateId == 901 || templateId == pet.ExerciseId)
            {
                if (pet.EndExerciseTime > 0)
                {
                    RegisterCountDown();
                }
            }
        }

        facility = null;
        // Only a first run drops the in-use set; LoadData and both Register overloads pass false,
        // so loaded UIDs survive.
        if (firstRun)
        {
            inUseDonkus.Clear();
        }
    }

    public void Register(FarmItemInstance instance)
    {
        parent = instance;
        Initialize(false);
    }

    public void Register(StaticFarmManager staticFarmParent)
    {
        this.staticParent = staticFarmParent;
        // The template is loaded from the "farm" asset bundle by the serialized templateId; on
        // failure an error is logged and the handler carries on without a template.
        facilityTemplate = AAssetBundleController.Instance.GetBundleAsset<FarmFacilityTempate>("farm", templateId.ToString());
        if (!facilityTemplate)
        {
            UnityEngine.Debug.LogErrorFormat(this, "Failed to load facility template {0}", templateId);
        }

        Initialize(false);
        // The pointer is refreshed only on this registration path.
        UpdatePointerState();
    }

    public virtual bool OnClick()
    {
        // The click is ignored while a farm item is selected (id >= 0) or outside farm mode; a
        // machine of a scene outside the farm (staticParent) has neither.
        if (!staticParent && (parent.farmManager.SelectedItemId >= 0
            || GameWorld.CurGameMode != GameWorld.GameMode.kGameModeFarm))
        {
            return false;
        }

        // The sound plays before the enabled check, so refused clicks still give feedback. The
        // not-allowed popup appears only when the growth stage is the reason; a sleeping pet is
        // refused without a popup.
        McAppController.instance.SEManager.PlaySE("select", false);
        if (!GetInteractionEnabled(0))
        {
            if (!IsAllowed(PlayerDataManager.Instance.PlayerData.CurrentPet.growthState))
            {
                ShowNotAllowed();
            }

            return false;
        }

        return Use();
    }

    protected virtual bool Use()
    {
        // A missing dependency opens a popup and aborts. Without facility data the call returns
        // true and does nothing.
        if (!CheckDependency())
        {
            return false;
        }

        if (Facility != null)
        {
            // If pet is sleeping or exercising, change scene to appropriate one
            var pet = PlayerDataManager.Instance.PlayerData.CurrentPet;
            // A sleeping or exercising pet is sent to the template's scene; if the template names
            // no scene, the normal start below runs instead.
            if (pet.IsSleeped || pet.ExerciseId > 0)
            {
                if (OnSwitchScene(PlayerDataManager.Instance.PlayerData.CurrentPet.UID))
                {
                    return true;
                }
            }

            // A facility registered through StaticFarmManager starts the exercise there; a farm
            // item hands its trigger region to GameWorld.
            return staticParent ? staticParent.StartExercise(this) : GameWorld.didSelectedFacility(this, triggerMin, triggerMax, false);
        }

        return true;
    }

    protected bool CheckDependency()
    {
        if (facilityTemplate)
        {
            // Stops at the first missing dependency, so one click shows one popup. It reads
            // parent.farmManager, so a template with dependencies needs a parent.
            foreach (var id in facilityTemplate.Dependencies)
            {
                if (!parent.farmManager.HasItem(id))
                {
                    OnRequireDependencyPopup(id);
                    return false;
                }
            }
        }

        return true;
    }

    protected virtual void OnRequireDependencyPopup(int templateId)
    {
        // The parameter shadows the templateId field. For ids other than extensions, tid stays the
        // missing id, so any positive id gets a yes/no dialog.
        var tid = templateId;
        HUD hud;
        // Integer division routes ids 800 to 899 here (812 / 100 == 8). For those, the item
        // offered is the next obtainable extension rather than the missing id, and -1 yields a
        // plain confirm dialog.
        if (templateId / 100 == 8)
        {
            tid = (parent.farmManager as FarmManager).GetNextAvailableExtensionId();
            hud = HUDController.createHUD(string.Empty
                , LanguageMgr.getText("common/alert/147")
                , (tid > 0 ? HUD.HUDType.kTrueFalse : HUD.HUDType.kConfirm));
        }
        else
        {
            hud = HUDController.createHUD(string.Empty
                , string.Format(LanguageMgr.getText("common/alert/106"), LanguageMgr.getText("common/item/" + templateId))
                , (tid > 0 ? HUD.HUDType.kTrueFalse : HUD.HUDType.kConfirm));
        }

        // Only the yes/no variant gets a handler, and its True button opens ShopHUD listing tid.
        if (tid > 0)
        {
            hud.OnAlertButtonDidClickEvent += (name
                , button) =>
            {
                HUD.HUDButtonType buttonType = (HUD.HUDButtonType)button;

                switch (buttonType)
                {
                    case HUD.HUDButtonType.kBtnTrue:
                        {
                            HUDController.createHUD(string.Empty
                                , string.Empty
                                , "ShopHUD"
                                , HUD.HUDType.kCustom
                                , Utils.dictionaryWithKeyValues(new object[]
                                        {
                                            "items"
                                            , new int[] { tid }
                                        }))
                                .push(true);
                            break;
                        }
                }
            };
        }

        hud.push(true);
    }

    protected virtual void LoadData(LitJson.JsonData data)
    {
        inUseDonkus.Clear();
        // Saved UIDs are skipped when that pet now exercises at another instance or its time has
        // ended, so stale entries do not keep the facility in use.
        var inUseDonkuIdsJson = data.GetChild("inuseDonkus");
        if (inUseDonkuIdsJson != null && inUseDonkuIdsJson.Count > 0)
        {
            foreach (LitJson.IJsonWrapper json in inUseDonkuIdsJson)
            {
                var id = json.AsInt32();
                var donku = PlayerDataManager.Instance.PlayerData.GetPetByID(id);
                if (donku.ExerciseInstanceId != parent.Id)
                {
                    continue;
                }

                if (donku.EndExerciseTime <= 0)
                {
                    // Its time is finished already
                    continue;
                }

                inUseDonkus.Add(id);
            }
        }

        // Passing false keeps the set just loaded while the countdown is re-evaluated.
        Initialize(false);
    }

    protected virtual void SaveData(LitJson.JsonData data)
    {
        // The key is written only while some pet uses the facility; LoadData treats a missing key
        // as an empty set.
        if (inUseDonkus.Count > 0)
        {
            var inUseDonkuIdsJson = new LitJson.JsonData();
            inUseDonkuIdsJson.SetJsonType(LitJson.JsonType.Array);
            foreach (var id in inUseDonkus)
            {
                inUseDonkuIdsJson.Add(id);
            }
            data["inuseDonkus"] = inUseDonkuIdsJson;
        }
    }

    /// <summary>
    /// Called before <see cref="OnUse(DonkuCommonBehavior)"/>. Use this to register/checking
    /// if donku can join or not.
    /// </summary>
    /// <param name="donku"></param>
    public virtual void PreRegister(DonkuCommonBehavior donku)
    {
        // The UID is added here, before OnUse. Once more than one pet is in use, the multi-pet
        // quest condition is reported for every one of them, so earlier pets are reported again
        // each time another joins.
        inUseDonkus.Add(donku.currentPet.UID);
        QuestManager.Instance.checkQuestCondition((int)DonkuQuestCatagory.UsingFacility, donku.currentPet.UID, template.Id);

        if (inUseDonkus.Count > 1)
        {
            foreach (var id in inUseDonkus)
            {
                QuestManager.Instance.checkQuestCondition((int)DonkuQuestCatagory.MultiDonkuUsingFacility, id, template.Id);
            }
        }
    }


    public virtual void OnUse(DonkuCommonBehavior donku)
    {
        // Ignored without a template or for a pet already registered.
        if (!facilityTemplate || donkus.Contains(donku))
        {
            return;
        }

        donkus.Add(donku);
        OnUse(donku.GetAnimatorController());
        var uid = donku.currentPet.UID;
        inUseDonkus.Add(uid);

        // Takes any free slot; if none is free, the pet gets no reserved slot and
        // GetTargetPosition falls back.
        var firstPos = freeTargetSlots.FirstOrDefault();
        if (firstPos)
        {
            inuseTargetSlots.Add(uid, firstPos);
            freeTargetSlots.Remove(firstPos);
        }

        // After registration the game switches to the template's scene, if it names one.
        OnSwitchScene(donku.currentPet.UID);
    }

    public virtual void OnUse(AnimatorController anim)
    {
        if (!facilityTemplate || donkuAnims.Contains(anim))
        {
            return;
        }

        donkuAnims.Add(anim);

        if (!string.IsNullOrEmpty(facilityTemplate.AnimationName))
        {
            anim.SetAnimatorConditionBool(facilityTemplate.AnimationName, true);
        }

        // IsUsing stays true while at least one animator is registered, and its setter mirrors the
        // value into the facility animator's "use" bool.
        IsUsing = donkuAnims.Count > 0;
    }

    /// <summary>
    /// Returning false when the template has no scene lets Use continue on its normal path.
    /// </summary>
    protected bool OnSwitchScene(int petUid)
    {
        if (string.IsNullOrEmpty(facilityTemplate.SceneName))
        {
            return false;
        }

        Dictionary<string, object> info = new Dictionary<string, object>();
        info["petUid"] = petUid;
        SceneManager.Instance.replaceScene(facilityTemplate.SceneName, info);
        return true;
    }

    protected bool OnSwitchScene()
    {
        if (string.IsNullOrEmpty(facilityTemplate.SceneName))
        {
            return false;
        }

        SceneManager.Instance.replaceScene(facilityTemplate.SceneName);
        return true;
    }

    /// <summary>
    /// Reverses OnUse: clears the animator flag, removes the UID and returns the slot to the free
    /// set.
    /// </summary>
    public virtual void OnReset(DonkuCommonBehavior donku)
    {
        if (!donkus.Contains(donku))
        {
            return;
        }

        OnReset(donku.GetAnimatorController());
        var uid = donku.currentPet.UID;

        ResetInUseDonku(uid);

        donkus.Remove(donku);
    }

    public virtual void OnReset(AnimatorController anim)
    {
        if (!donkuAnims.Contains(anim))
        {
            return;
        }

        if (!string.IsNullOrEmpty(facilityTemplate.AnimationName))
        {
            anim.SetAnimatorConditionBool(facilityTemplate.AnimationName, false);
        }

        donkuAnims.Remove(anim);
        IsUsing = donkuAnims.Count > 0;
    }

    public void ResetInUseDonku(int uid)
    {
        inUseDonkus.Remove(uid);

        Transform pos;
        if (inuseTargetSlots.TryGetValue(uid, out pos))
        {
            inuseTargetSlots.Remove(uid);
            freeTargetSlots.Add(pos);
        }
    }


    public virtual bool IsAllowed(McPetDef.McPetGrowthState growthState)
    {
        // Growth states not listed keep the empty flag; without a template every stage is allowed.
        McDef.DonkuStageFlags flag = McDef.DonkuStageFlags.empty;
        switch (growthState)
        {
            case McPetDef.McPetGrowthState.unknown:
                flag = McDef.DonkuStageFlags.egg;
                break;
            case McPetDef.McPetGrowthState.Baby:
                flag = McDef.DonkuStageFlags.baby;
                break;
            case McPetDef.McPetGrowthState.Teen:
                flag = McDef.DonkuStageFlags.teen;
                break;
            case McPetDef.McPetGrowthState.Adult:
                flag = McDef.DonkuStageFlags.adult;
                break;
        }

        return !facilityTemplate || facilityTemplate.IsAllowed(flag);
    }

    public virtual bool SetUsing(McPetDef.McPetGrowthState growthState, bool isUsing)
    {
        // Only switching on is checked; switching off always succeeds.
        if (isUsing && !IsAllowed(growthState))
        {
            ShowNotAllowed();
            return false;
        }

        IsUsing = isUsing;
        return true;
    }

    public void ShowNotAllowed()
    {
        string allowedState = string.Empty;
        // Names the first allowed stage in the order baby, teen, adult. With teen and adult
        // allowed, the message uses GROWTHSTATE[2]; if none of the three is allowed, the profile
        // key gets an empty suffix.
        if ((((int)McDef.DonkuStageFlags.baby) & (int)facilityTemplate.AllowedStages) == (int)McDef.DonkuStageFlags.baby)
        {
            allowedState = McPetDef.GROWTHSTATE[1];
        }
        else if ((((int)McDef.DonkuStageFlags.teen) & (int)facilityTemplate.AllowedStages) == (int)McDef.DonkuStageFlags.teen)
        {
            allowedState = McPetDef.GROWTHSTATE[2];
        }
        else if ((((int)McDef.DonkuStageFlags.adult) & (int)facilityTemplate.AllowedStages) == (int)McDef.DonkuStageFlags.adult)
        {
            allowedState = McPetDef.GROWTHSTATE[3];
        }

        HUDController.createHUD(string.Empty
            , string.Format(LanguageMgr.getText("common/alert/107"), LanguageMgr.getText("common/profile/" + allowedState), LanguageMgr.getText("common/item/" + Facility.ID))
            , HUD.HUDType.kConfirm).push(true);
    }

    protected McPet FindCountDownPet()
    {
        // Among pets with a positive EndExerciseTime on this template, the smallest
        // EndExerciseTime wins, so values 30 and 12 select the pet with 12. The result is also
        // kept in selectedCountDownPet for UpdateTime.
        selectedCountDownPet = null;
        foreach (var pet in PlayerDataManager.Instance.PlayerData.PetList)
        {
            if (pet.EndExerciseTime <= 0 || pet.ExerciseId != templateId)
            {
                continue;
            }

            if (selectedCountDownPet == null
                || selectedCountDownPet.EndExerciseTime > pet.EndExerciseTime)
            {
                selectedCountDownPet = pet;
            }
        }

        return selectedCountDownPet;
    }

    public virtual void UpdatePointerState()
    {
        // Without a pointer object nothing here runs, including the countdown registration.
        if (pointer)
        {
            // Update countdown target, prioritise the min EndExercise time
            FindCountDownPet();

            // Update pointer
            pointer.SetActive(GetInteractionEnabled(0) && selectedCountDownPet == null);

            // Register countdown update
            if (selectedCountDownPet != null)
            {
                RegisterCountDown();
            }
            else
            {
                // Unregister countdown update when not available
                UnregisterCountDown();
            }
        }
    }

    protected void RegisterCountDown()
    {
        // Removing any earlier interval first keeps at most one running, and the immediate
        // UpdateTime fills the text without waiting a second.
        UnregisterCountDown();
        updateTimeScheduler = McScheduler.Instance.SetInterval(TimeSpanAccurate.FromSecond(1), UpdateTime, McScheduler.ScheduleFlags.DoNotQueue);
        UpdateTime();
    }

    protected void UnregisterCountDown()
    {
        // The id is reset only when the scheduler still exists.
        if (updateTimeScheduler <= 0)
        {
            return;
        }

        if (timeLeftDisplay != null)
        {
            timeLeftDisplay.text = string.Empty;
        }

        McScheduler scheduler = McScheduler.Instance;
        if (scheduler)
        {
            scheduler.RemoveHandler(updateTimeScheduler);
            updateTimeScheduler = -1;
        }
    }

    private void UpdateTime()
    {
        if (!timeLeftDisplay)
        {
            return;
        }

        // Hours are floored from TotalHours, so a remaining 25 h 5 min 9 s shows as "25:05:09"
        // rather than wrapping to 01. A zero or negative time shows empty text.
        var timeLeft = selectedCountDownPet == null ? TimeSpan.Zero : TimeSpanAccurate.FromMinute(selectedCountDownPet.EndExerciseTime);
        timeLeftDisplay.text = timeLeft > TimeSpan.Zero ? string.Format("{0:00}:{1:00}:{2:00}", Math.Floor(timeLeft.TotalHours), timeLeft.Minutes, timeLeft.Seconds) : string.Empty;

        // When the shown pet is done, FindCountDownPet picks the next one, and the interval stops
        // only if none remains.
        if (timeLeft <= TimeSpan.Zero && FindCountDownPet() == null)
        {
            UnregisterCountDown();
        }
    }

    protected virtual void OnDestroy()
    {
        // Removes the interval so UpdateTime is not scheduled after the handler is destroyed.
        UnregisterCountDown();
    }

    public virtual void OnRemove()
    { }

    public virtual bool Draggable
    {
        get
        {
            // Movable only while no pet UID is in the in-use set.
            return inUseDonkus.Count < 1;
        }
    }

    public virtual bool Removable
    {
        get
        {
            return true;
        }
    }
}
