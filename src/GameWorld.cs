/*
 * Runs the pet-farm scene as a singleton: it spawns a runtime pet for each active pet in the
 * player data, tracks which one is current, and turns touch input into caressing, slapping and
 * calling that pet. Setting CurGameMode is the single switch that changes the UI mode, camera
 * mode, culling mask, farm component state and light together. Awake wires input and farm
 * selection and records the camera mask. Start adds the camera handler, which createDonku needs,
 * switches to close-up and then, one frame later, to farm mode, and spawns pets; sleeping or
 * exercising pets wait for their wake or exercise-done events. Poo requests made while no instance
 * exists are queued in a static queue and spawned in Start.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Builder;
using UnityEngine;
using UnityEngine.Events;

public class GameWorld : FENSALIXBaseObject
{
    /// <summary>
    /// Raised in Start and in ChangeDonku(RuntimeDonku); the other places that assign curPet
    /// (changeDonku and the deferred-spawn handlers) do not raise it.
    /// </summary>
    public event Action<RuntimeDonku> OnCurrentPetChanged;
    /// <summary>
    /// Raised by the three-argument createDonku, which the other overloads end in, so every spawn
    /// path reports here.
    /// </summary>
    public event Action<RuntimeDonku> OnPetSpawned;
    /// <summary>
    /// Raised by CallDonku only when no farm item is selected.
    /// </summary>
    public event Action OnCallDonku;
    private InputManager _inputMgr;
    private RuntimeDonku curPet;
    /// <summary>
    /// Assigned in Awake; the static Poo and IsUsingFacility members read it.
    /// </summary>
    private static GameWorld _self;
    public static GameWorld Instance
    {
        get
        {
            return _self;
        }
    }
    public InputManager InputMgr
    {
        get
        {
            return _inputMgr;
        }
    }

	public Camera mainCamera;
	private DonkuNormalCamera cameraHandler;
	private CameraLerp cameraLerp;
	public CameraLerp CameraLerp
	{
		get
		{
			return cameraLerp;
		}
	}

	private float _refHeight;

	private GameObject selectItemGo;
	private DonkuUIController _ui;

	public DonkuUIController UiMgr
	{
		get
		{
			return _ui;
		}
	}
	public enum GameMode
	{
		kGameModeUnKnown = 0,
		kGameModeCloseUp,
		kGameModeFarm,
		kGameModeBath,
		kGameModeFeed,
		kGameModeVaccine,
		kGameModeFeedMilk,
		kGameModeFishing,
		kGameModeGrowFarm,
		kTotalGameMode
	}

	/// <summary>
	/// True while the current pet's behaviour state is heading to a facility, standing in front of
	/// one, or bathing. It is also true when there is no current pet, so CallDonku refuses in that
	/// case too.
	/// </summary>
	public static bool IsUsingFacility {
		get {
			if (_self.curPet != null)
				return Compare.In (_self.curPet.DisplayNew.State, DonkuCommonBehavior.BehaviorState.GOING_TO_FACILITY, DonkuCommonBehavior.BehaviorState.GO_TO_OTHER_FACILITY, DonkuCommonBehavior.BehaviorState.IN_FRONT_OF_FACILITY, DonkuCommonBehavior.BehaviorState.BATHING);
			return true;
		}
	}
	/// <summary>
	/// Judges from the data alone (a positive exercise id or end time), so it works for pets that
	/// have no runtime object.
	/// </summary>
	public static bool IsUsingFacilityByPet(McPet pet) {
		if (pet.ExerciseId > 0 || pet.EndExerciseTime > 0)
			return true;
		return false;
	}

	private DonkuUIController scene;
	/// <summary>
	/// Fetched lazily from SceneManager; Unity's object truth test makes a destroyed controller be
	/// fetched again.
	/// </summary>
	public DonkuUIController Scene
	{
		get
		{
			if (!scene)
				scene = SceneManager.Instance.getScene() as DonkuUIController;
			return scene;
		}
	}

	private GameMode curGameMode;
	/// <summary>
	/// The setter runs updateGameMode even when the value is unchanged, so assigning the same mode
	/// reapplies the UI, camera and light settings.
	/// </summary>
	public GameMode CurGameMode
	{
		get{
			return curGameMode;
		}
		set{
			Debug.Log("CurGameMode "+curGameMode+" changed to "+value);
			curGameMode = value;
			updateGameMode(curGameMode);
		}
	}

	private  SeasonController seasonController;
    public static bool spawnAtGymRoom = false;
	/// <summary>
	/// Both forward to the SeasonController captured in Awake, so they are usable only after Awake.
	/// </summary>
	public Seasons season {get{ return seasonController.season;}}
	public Weathers weather {get{ return seasonController.weather;}}

    public FarmManager farm;

	public Transform cameraLocator;

    /// <summary>
    /// CloseUp, Feed, FeedMilk and Vaccine go through ChangeToCloseUpMode, which hides the farm,
    /// and they turn the light on; Bath, Fishing, GrowFarm and Farm show the farm, pick a camera
    /// mode and turn the light off. Feed leaves the UI mode as it is.
    /// </summary>
    private void updateGameMode(GameMode mode)
	{
		switch (mode) {
		case GameMode.kGameModeUnKnown:
			break;
		case GameMode.kGameModeCloseUp:
			_ui.setUIMode (DonkuUIDef.UI_MODE.kNormal);
			ChangeToCloseUpMode (false);
			TriggerHokuLight (true);
			break;
		case GameMode.kGameModeFeed:
			ChangeToCloseUpMode (false);
			TriggerHokuLight (true);
			break;
		case GameMode.kGameModeBath:
			TriggerShowFarm(true);
			_ui.setUIMode (DonkuUIDef.UI_MODE.kBathing);
			cameraLerp.CurrentMode = 3;
			TriggerHokuLight (false);
			break;
		case GameMode.kGameModeFishing:
			TriggerShowFarm (true);
			_ui.setUIMode (DonkuUIDef.UI_MODE.kFishing);
			cameraLerp.CurrentMode = 7;
			TriggerHokuLight (false);
			break;
		case GameMode.kGameModeGrowFarm:
			TriggerShowFarm (true);
			_ui.setUIMode (DonkuUIDef.UI_MODE.kGrowFarm);
			cameraLerp.CurrentMode = 2;
			TriggerHokuLight (false);
			break;
		case GameMode.kGameModeFarm:
			TriggerShowFarm (true);
			HomeLayer.instance.ResetBackButton ();
			_ui.setUIMode (DonkuUIDef.UI_MODE.kNormal);
			cameraLerp.CurrentMode = 2;
			TriggerHokuLight (false);
			break;
		case GameMode.kGameModeFeedMilk:
			_ui.setUIMode (DonkuUIDef.UI_MODE.kShakeMilk);
			ChangeToCloseUpMode (false);
			TriggerHokuLight (true);
			break;
		case GameMode.kGameModeVaccine:
			_ui.setUIMode (DonkuUIDef.UI_MODE.kNormal);
			ChangeToCloseUpMode (false);
			TriggerHokuLight (true);
			break;
		}
		// Evaluated after the switch for every mode, so only Farm and GrowFarm run the farm
		// component; Bath and Fishing show the farm with the component disabled.
		this.farm.enabled = Compare.In(mode, GameMode.kGameModeFarm, GameMode.kGameModeGrowFarm);

	}

    [SerializeField]
    private Light HokuLight;

	/// <summary>
	/// Null-checked because the serialized light may be left unassigned in the scene.
	/// </summary>
	private void TriggerHokuLight(bool active)
	{
		if (HokuLight != null)
			HokuLight.gameObject.SetActive (active);
	}

	/// <summary>
	/// Copies the aim of camera handler 1 into the FarmCameraController at index 2 before switching
	/// cameraLerp to mode 1, so both handlers share one aim point. Every caller here passes false,
	/// so close-up always applies the narrow culling mask.
	/// </summary>
	private void ChangeToCloseUpMode(bool triggerShowFarm){
		TriggerShowFarm(triggerShowFarm);
		FarmCameraController farmcamHandler = cameraLerp.GetCameraHandler (2) as FarmCameraController;
		DonkuNormalCamera dnimcam = cameraLerp.GetCameraHandler (1) as DonkuNormalCamera;
		farmcamHandler.Aim = dnimcam.Aim;
		cameraLerp.CurrentMode = 1;
	}

	/// <summary>
	/// The index follows spawn order in currentPetList. Out-of-range values are ignored, and
	/// ChangeDonku itself does nothing unless the camera is in mode 2.
	/// </summary>
	public void PinDonku(int index) {
		if (index < 0 || index >= currentPetList.Count)
			return;
		ChangeDonku(currentPetList[index]);
	}

    /// <summary>
    /// Each read sets requireAI on the pet, while direct curPet reads in this class do not. Unity's
    /// truth test makes a destroyed pet return null.
    /// </summary>
    public RuntimeDonku Pet {
        get {
			if (!curPet)
                return null;
            curPet.requireAI = true;
            return curPet;
        }
    }

    /// <summary>
    /// createDonku appends to this list and ChangeDonku adds pets it lacks; HidePetBesideSpecific
    /// null-checks entries, so destroyed pets are skipped.
    /// </summary>
    List<RuntimeDonku> currentPetList = new List<RuntimeDonku>();

    /// <summary>
    /// originCamMask is the camera mask at Awake, with the farm visible; closeCamMask keeps only
    /// three named layers.
    /// </summary>
    private int originCamMask;
    private int closeCamMask;

    /// <summary>
    /// When the farm is shown, a current pet that has no exercise instance is moved to
    /// FarmPathFinder.FindFirstFreeLocation for its position; the other pets are then hidden or
    /// shown to match.
    /// </summary>
    private void TriggerShowFarm(bool isshowFarm)
	{
        if (isshowFarm)
            mainCamera.cullingMask = originCamMask;
        else
            mainCamera.cullingMask = closeCamMask;

        if (isshowFarm
            && curPet
            && curPet.PetData.ExerciseInstanceId <= 0)
            curPet.transform.position = FarmPathFinder.FindFirstFreeLocation(farm, curPet.transform.position);

        HidePetBesideSpecific(curPet, isshowFarm);
	}
		
    /// <summary>
    /// Compares entries against curPet, not the spec argument, and leaves sleeping pets alone.
    /// Others are hidden by scaling to zero, not by deactivation, so their scripts keep running;
    /// their emotions are suppressed, and their particle systems are stopped and their renderers
    /// disabled.
    /// </summary>
    private void HidePetBesideSpecific(RuntimeDonku spec, bool shown)
	{
		foreach (var w in currentPetList)
		{
			if (w != null && (this.curPet != w && w.PetData.IsSleeped == false))
			{
				w.transform.localScale = shown ? Vector3.one : Vector3.zero;
				w.DisplayNew._ignoreEmotion = !shown;
				var particles = w.GetComponentsInChildren<ParticleSystem>();
				foreach (var itm in particles)
				{
					if (shown == false)
					{
						itm.Stop();
                        itm.GetComponent<ParticleSystemRenderer>().enabled = false;
                    }
					else
					{
						itm.Play();
                        itm.GetComponent<ParticleSystemRenderer>().enabled = true;
                    }
				}
			}
		}
	}

    /// <summary>
    /// _ui must be found before its handler is subscribed. The culling mask is recorded here,
    /// before any mode change, because TriggerShowFarm later restores it.
    /// </summary>
    private void Awake()
    {
		_self = this;
        _ui = GameObject.Find("MainGameScene").GetComponent<DonkuUIController>();
		_inputMgr = GetComponent<InputManager> ();

		// Every input event reaches both this world and the UI controller. OnDestroy removes them
		// with new delegate instances, which works because C# delegate equality compares target
		// and method.
		_inputMgr.DidReceiveInputControl += new DidReceivedInput (this.DidReceivedInput);
		_inputMgr.DidReceiveInputControl += new DidReceivedInput (_ui.DidReceivedInput);
		cameraLerp = mainCamera.GetComponent<CameraLerp> ();

		farm.OnSelectedItemChanged.AddListener(FarmItemSelect);

		McAppController.instance.BGMManager.LoopBGMSimple (1);
		farm.UpdateWaterAmount ();

		seasonController = SeasonController.Instance;
        originCamMask = mainCamera.cullingMask;
		// Bitwise OR of one bit per named layer, so close-up renders only those three layers.
		closeCamMask = 1 << LayerMask.NameToLayer("Dragon") | 1 << LayerMask.NameToLayer("Floor") | 1 << LayerMask.NameToLayer("Item");
		// Creates farm items for three fixed ids at startup.
		farm.Create (801);
		farm.Create (802);
		farm.Create (803);
	}

    /// <summary>
    /// Destroys only the current pet's object; curPet keeps the reference.
    /// </summary>
    public void clean(){
		if (curPet != null)
			Destroy (curPet.gameObject);
    }

	/// <summary>
	/// Used as the OnExerciseDone handler and called directly from Start. It unsubscribes both
	/// deferred handlers so the pet spawns once, clears the static gym flag, and becomes current
	/// only if the player data says so.
	/// </summary>
	private void CreateDonkuAtGymRoom(McPet pet) {
		var rtDonku = createDonku(pet, 901);
		rtDonku.startBehavior();
        pet.OnExerciseDone -= CreateDonkuAtGymRoom;
        pet.OnAwake -= CreateDonkuAtBedRoom;
        spawnAtGymRoom = false;
		if (PlayerDataManager.Instance.PlayerData.CurrentPet == pet)
			curPet = rtDonku;
	}

	/// <summary>
	/// Same as the gym variant but uses facility 902, and it leaves spawnAtGymRoom untouched.
	/// </summary>
	private void CreateDonkuAtBedRoom(McPet pet) {
        var rtDonku = createDonku(pet, 902);
        rtDonku.startBehavior();
        pet.OnExerciseDone -= CreateDonkuAtGymRoom;
        pet.OnAwake -= CreateDonkuAtBedRoom;
        if (PlayerDataManager.Instance.PlayerData.CurrentPet == pet)
			curPet = rtDonku;
	}

    /// <summary>
    /// Random yaw from 0 to 360 degrees, with no spawn point, so the position comes from a
    /// free-location search.
    /// </summary>
    public RuntimeDonku createDonku(McPet pet){
        return createDonku(pet, null, Quaternion.Euler(0, UnityEngine.Random.Range(0f, 360f), 0));
	}

    /// <summary>
    /// A positive instanceId selects one exact instance; otherwise the first instance of facilityId
    /// is used. With no instance, or a handler that is not a FarmFacilityHandler, it falls back to
    /// a random spawn. The per-model offset is in the target's local space, and TransformPoint
    /// converts it to world space.
    /// </summary>
    public RuntimeDonku createDonku(McPet pet, int facilityId, int instanceId = -1)
    {
        FarmItemInstance farmInstance;
        if (instanceId > 0)
            farmInstance = farm.GetInstance(instanceId);
        else
            farmInstance = farm.FindInstance(facilityId);

        if (!farmInstance)
            return createDonku(pet);

        FarmFacilityHandler facilityHandler = farmInstance.Handler as FarmFacilityHandler;
        if (!facilityHandler)
            return createDonku(pet);

        Transform target = facilityHandler.GetTargetPosition(pet.UID);
        var offset = StaticDataManager.Instance.getPetModelTexture(pet.PID).facilityOffsetByID(facilityHandler.template.Id);
        return createDonku(pet, target.TransformPoint(offset), target.rotation);
    }

    public RuntimeDonku createDonku(McPet pet, Vector3? spawnPoint, Quaternion rotation)
    {
        // The spawned pet becomes the camera target only if the camera has none yet; cameraHandler
        // is assigned in Start, so this path needs Start to have run.
        var rtDonku = DonkuFactory.createDonku(pet, true);
        rtDonku.gameObject.transform.SetParent(gameObject.transform, false);
        if (!cameraHandler.target)
            cameraHandler.target = rtDonku.CameraTargetLocator;
        // Even an explicit spawn point is passed through the free-location search.
        rtDonku.transform.position = spawnPoint != null ? FarmPathFinder.FindFirstFreeLocation(farm, spawnPoint.Value) : FarmPathFinder.FindFirstFreeLocation(farm);
        rtDonku.transform.rotation = rotation;

        currentPetList.Add (rtDonku);
        if (OnPetSpawned != null)
            OnPetSpawned(rtDonku);
        return rtDonku;
    }

    /// <summary>
    /// curPet is set before CurGameMode because entering farm mode repositions curPet and hides the
    /// other pets.
    /// </summary>
    public void changeDonku(McPet pet)
    {
        clean();
        curPet = createDonku(pet);
		CurGameMode = GameMode.kGameModeFarm;
		curPet.startBehavior();
    }

     /// <summary>
     /// Negative indices, meaning deselection, are ignored. If an awake, non-exercising current pet
     /// is heading to or standing at a facility, the selection is cancelled; otherwise the pet's
     /// calling is ended before the UI switches to farming.
     /// </summary>
     void FarmItemSelect(int index)
	{
		if (index < 0)
			return;
		var ccPet = this.Pet;
		if (ccPet != null && ccPet.PetData != null && !curPet.PetData.IsSleeped && curPet.PetData.ExerciseId <= 0)
		{
			if (Compare.In(curPet.DisplayNew.State, DonkuCommonBehavior.BehaviorState.GOING_TO_FACILITY,DonkuCommonBehavior.BehaviorState.GO_TO_OTHER_FACILITY, DonkuCommonBehavior.BehaviorState.IN_FRONT_OF_FACILITY))
			{
				farm.SelectItem(-1);
				return;
			}
			else
				ccPet.DisplayNew.EndCalling();
		}

		if (_ui.CurrentUIMode != DonkuUIDef.UI_MODE.kFarming)
			_ui.setUIMode (DonkuUIDef.UI_MODE.kFarming);
	}

    /// <summary>
    /// Removes the deferred-spawn handlers from every pet in PetList so that later exercise or wake
    /// events do not call into this destroyed world; it also resets the static growable selection.
    /// </summary>
    private void OnDestroy()
    {
        _inputMgr.DidReceiveInputControl -= new DidReceivedInput (this.DidReceivedInput);
        _inputMgr.DidReceiveInputControl -= new DidReceivedInput (_ui.DidReceivedInput);
		if (farm)
            farm.OnSelectedItemChanged.RemoveListener(FarmItemSelect);
		FarmGrowablePlaceholder.selectedGrowableId = 0;

        foreach (var pet in PlayerDataManager.Instance.PlayerData.PetList) {
            pet.OnExerciseDone -= CreateDonkuAtGymRoom;
            pet.OnAwake -= CreateDonkuAtBedRoom;
        }
	}

    /// <summary>
    /// The order is: camera handler, close-up mode, one frame's wait, farm mode, then spawning.
    /// </summary>
    private IEnumerator Start()
    {

		Helper.GetOrAddComponent<DonkuNormalCamera> (mainCamera.gameObject, ref cameraHandler);

		// The smaller screen dimension, for example 720 on a 1280×720 screen.
		_refHeight = Mathf.Min (Screen.height, Screen.width);

		// The close-up pass copies the close-up aim into the farm handler; the farm aim is
		// overwritten right after farm mode starts.
		CurGameMode = GameMode.kGameModeCloseUp;

		yield return new WaitForEndOfFrame ();

        CurGameMode = GameMode.kGameModeFarm;

        (cameraLerp.ActiveCameraHandler as FarmCameraController).Aim = new Vector3(-40, 0, 0);

        // Poo queued while no instance existed is spawned now that the farm is available.
        SpawnEnqueuedPoos();
        var playerData = PlayerDataManager.Instance.PlayerData;
		RuntimeDonku selectedPet = null;
        var petList = playerData.ActivePetList;
		foreach (var id in petList)
		{
			var pet = playerData.GetPetByID(id);
			bool spawnImmed = true;
			bool usingToy = false;

			// An exercising pet with no instance is spawned at the gym on OnExerciseDone; an
			// exercising pet with an instance spawns now and is reattached to that facility; a
			// sleeping pet is spawned on OnAwake. Exercise is checked before sleep.
			if (pet.EndExerciseTime > 0) {
				if (pet.ExerciseInstanceId <= 0) {
                    pet.OnExerciseDone += CreateDonkuAtGymRoom;
                    spawnImmed = false;
				}
				else
					usingToy = true;
			}
            else if (pet.IsSleeped) {
                pet.OnAwake += CreateDonkuAtBedRoom;
                spawnImmed = false;
			}

            if (spawnImmed) {
                var isCurrentPet = pet == playerData.CurrentPet;
                RuntimeDonku spawnedPet;

                // The static gym flag applies only to the current pet; CreateDonkuAtGymRoom stores
                // the new pet in curPet, so it is read back from there.
                if (isCurrentPet && spawnAtGymRoom) {
                    CreateDonkuAtGymRoom(pet);
                    spawnedPet = curPet;
                }
                else {
                    spawnedPet = createDonku(pet);
                    spawnedPet.startBehavior();
                }

                if (isCurrentPet) selectedPet = spawnedPet;

                // Reattaches the pet through the direct overload, which skips the debounce, busy,
                // queue and path checks.
                if (usingToy) {
                    FarmItemInstance farmInstance = farm.GetInstance(pet.ExerciseInstanceId);
                    FarmFacilityHandler facilityHandler = farmInstance.Handler as FarmFacilityHandler;
                    if (facilityHandler) {
                        didSelectedFacility(spawnedPet, facilityHandler);
                    }
                }
            }

			if (pet.growthState == McPetDef.McPetGrowthState.Teen)
				TutorialMgr.instance.CheckFirstRunTutorial (McDef.TutorialId.feeding);
		}

		// If the current pet was deferred, a random spawned pet becomes current and is written
		// back to the player data. For example, if the current pet is asleep and two others are
		// awake, one of the two is chosen.
		if (selectedPet == null && currentPetList.Count > 0) {
			selectedPet = Helper.RandomValue(currentPetList);
		}
		if (selectedPet != null) {
			curPet = selectedPet;
            playerData.CurrentPetID = selectedPet.PetData.UID;
            cameraHandler.target = selectedPet.CameraTargetLocator;
			if (OnCurrentPetChanged != null)
                OnCurrentPetChanged(curPet);
		}

        TutorialMgr.instance.CheckFirstRunTutorial (McDef.TutorialId.status);
		RaycastColliderCamera raycastCamera = mainCamera.GetComponent<RaycastColliderCamera>();
		// The BoxCollider of every object tagged Castle is registered with the raycast camera.
		GameObject[] objes = GameObject.FindGameObjectsWithTag("Castle");
		foreach (GameObject obj in objes)
        {
			raycastCamera.RegisterTarget(obj.GetComponent<BoxCollider>(), OnHitCastle, null);
        }

    }
	#region castle

	/// <summary>
	/// Start of touch records the hit point and end of touch compares against it; less than 0.3
	/// world units counts as a tap. CastleHUD opens when another extension is available or crystals
	/// are below 700; otherwise the gate HUD opens. Every touch is reported as handled.
	/// </summary>
	private TouchHandledState OnHitCastle(RaycastHit hit, int touchId, TouchState touchState)
	{
		if (touchState == TouchState.StartTouch)
		{
			hitPos = hit.point;
		}

		if (touchState == TouchState.EndTouch)
		{
			if(Vector3.Distance(hitPos, hit.point) < 0.3f){
				if (FarmExtensions.GetNextAvailableExtensionId(GameWorld.Instance.farm) != -1 || PlayerDataManager.Instance.PlayerData.getTotalCrystal() < 700)
					HUDController.Instance.pushHUD("CastleHUD", true);
				else
					HUDController.Instance.pushHUD("CastleGateOpenHUD", true);
			}
        }
        
		return TouchHandledState.Handled;
	}
    #endregion

    /// <summary>
    /// beginPos and beginTime belong to the pet gestures; hitPos is shared between the start and
    /// end of a castle touch.
    /// </summary>
    Vector2 beginPos = Vector2.zero;
	Vector3 hitPos = Vector3.zero;
    private DateTime lastClicktime = DateTime.MinValue;

    // Update is called once per frame
    private void Update()
    {
	}

    private float beginTime;
    private Transform hitDonkuObj;

    private bool canCaress;
    private bool hasPath;
    /// <summary>
    /// Input is ignored without a current pet, or while it sleeps or exercises.
    /// </summary>
    void DidReceivedInput(InputManager.InputControl control, Vector2 screenPos, Dictionary<string, object> data)
    {
        if (curPet == null)
            return;
        McPet _pet = curPet.PetData;
        if (_pet.IsSleeped || _pet.EndExerciseTime > 0)
            return;

        var ray = Camera.main.ScreenPointToRay(new Vector3(screenPos.x, screenPos.y, 0));

		switch (control) {
		case InputManager.InputControl.kInputTouchDown:
			this.beginPos = screenPos;
            this.beginTime = Time.time;
            hitDonkuObj = null;
            // Tests for any collider on layer 18 along the ray, not only the pet's.
            this.canCaress = Physics.Raycast(ray, float.PositiveInfinity, 1 << 18);
            if (this.canCaress && HomeLayer.instance != null)
            {
                HomeLayer.instance.OnStartShowHand(screenPos);
            }
            break;
		case InputManager.InputControl.kInputStartDrag:
			break;
		case InputManager.InputControl.kInputDoubleClick:
			CallDonku ();
			break;
		case InputManager.InputControl.kInputDraging:
			// Recomputed on every drag event.
			this.canCaress = Physics.Raycast (ray, float.PositiveInfinity, 1 << 18);
			switch (curGameMode) {
			case GameMode.kGameModeCloseUp:
				if (!hitDonkuObj)
					hitDonkuObj = IsSlashOnDonku (screenPos);
				if (HomeLayer.instance != null && hitDonkuObj)
				{
					HomeLayer.instance.OnShowHand(screenPos);
				}
				float _distance = Time.time - this.beginTime; //按住时间
                // Caressing starts only when the pet stands in front of the player, the drag began
                // on it, and it has been held longer than 0.2 s.
                switch (curPet.DisplayNew.State) {
				case DonkuCommonBehavior.BehaviorState.IN_FRONT_OF_PLAYER: //抚摸状态
                        if (hitDonkuObj && _distance > 0.2f && this.canCaress) {
                            caress(true, screenPos);
                        }
					caressDelayTime = 0.0f;
					break;
				// Time spent dragging off layer 18 adds up; more than 0.5 s ends the caress, and
				// returning to the layer resets it. At 0.1 s per frame, the sixth frame off the
				// layer ends it.
				case DonkuCommonBehavior.BehaviorState.BEING_CARESS:
					if (!this.canCaress)
					{
						caressDelayTime += Time.deltaTime;
                        if (caressDelayTime > 0.5f)
                        {
							caress (false, screenPos);
                        }
					}else{
						caressDelayTime = 0.0f;
					}
					break;
				}
				handleCaressing (screenPos);
				break;
			}

			break;
		case InputManager.InputControl.kInputReleaseTouch:
			switch (curGameMode) {
			case GameMode.kGameModeCloseUp:
			case GameMode.kGameModeFeed:
				// Release ends the caress only if the touch lasted over 0.15 s; Feed mode also
				// gets the hand release.
				if (curPet.DisplayNew.State == DonkuCommonBehavior.BehaviorState.BEING_CARESS
					&& Time.time - beginTime > 0.15f)
				{
                    caress (false, screenPos);
				}

				if (HomeLayer.instance != null) {
                    HomeLayer.instance.onReleaseHand (screenPos);
                }
					
				break;
			}
			break;
		case InputManager.InputControl.kInputSlash:
			// A slap needs the drag to have started on the pet within 1.3 s, outside FeedMilk. Its
			// direction is the screen delta since touch down, and its origin is the screen
			// position of the touched part.
			if (curGameMode != GameMode.kGameModeFeedMilk && hitDonkuObj && Time.time - this.beginTime < 1.3f)
			{
				Vector2 diffPos = screenPos - beginPos;//滑动的距离
				this.curPet.DisplayNew.slash (Camera.main.WorldToScreenPoint (hitDonkuObj.position), diffPos);
                McAppController.instance.SEManager.PlaySE("slap", false);
            }
			break;
		}
    }

	/// <summary>
	/// Calls less than 10 ms after the previous call, or after a facility selection, are dropped;
	/// the timestamp is updated before the other checks, so a rejected call still resets it. It
	/// returns true even when a selected farm item prevents the call.
	/// </summary>
	public bool CallDonku(){
        Debug.Log("CallDonku");
		if (TimeSpanAccurate.ToAccurateMillisecondF (DateTime.UtcNow - lastClicktime) < 10)
			return false;
		lastClicktime = DateTime.UtcNow;
		if (!Pet || IsUsingFacility || Pet.PetData.IsSleeped || Pet.PetData.EndExerciseTime > 0 || cameraLerp.CurrentMode == 1)
			return false;
		var tryPosition = new Vector3 (this.cameraLocator.position.x, this.curPet.transform.position.y, this.cameraLocator.position.z + 2.0f);
		Debug.Log ("HasPath: " + this.curPet.transform.position + "/" + tryPosition);
        if (farm.SelectedItemId < 0)
        {
            UpdateCloseupCameraPosition();
            Pet.DisplayNew.IsCalled = true;

            if (OnCallDonku != null)
                OnCallDonku();
        }
        return true;
	}

    /// <summary>
    /// Places the camera locator 2.5 units beyond the pet on the line from the farm centre through
    /// the pet, on the XZ plane, keeping its height. With the centre at (0,0) and the pet at (3,4),
    /// the direction is (0.6,0.8) and the locator goes to (4.5,6); a pet exactly at the centre gets
    /// a zero direction.
    /// </summary>
    public void UpdateCloseupCameraPosition() {
        var oldPos = cameraLocator.position;
        var donkuPosition = VectorMapper.FromXZ(Pet.transform.position);
        var farmCenter = VectorMapper.FromXZ(FarmPathFinder.ToBounds(farm, farm.Boundary).center);
        var directionFromCenter = (donkuPosition - farmCenter).normalized;
        cameraLocator.position = VectorMapper.ToXZ(donkuPosition + directionFromCenter * 2.5f, oldPos.y);
	}

    /// <summary>
    /// The hit must be on layer 18 and part of curPet's hierarchy (IsChildOf also accepts the root
    /// itself).
    /// </summary>
    private Transform IsSlashOnDonku(Vector2 screenPos) {
        var ray = Camera.main.ScreenPointToRay(new Vector3(screenPos.x, screenPos.y, 0));
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, float.PositiveInfinity, 1 << 18) && hit.collider.gameObject.transform.IsChildOf(curPet.gameObject.transform))
            return hit.collider.gameObject.transform;
        return null;
	}

    /// <summary>
    /// Same test on layer 8.
    /// </summary>
    private Transform IsTouchOnDonkuBody(Vector2 screenPos) {
        var ray = Camera.main.ScreenPointToRay(new Vector3(screenPos.x, screenPos.y, 0));
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, float.PositiveInfinity, 1 << 8) && hit.collider.gameObject.transform.IsChildOf(curPet.gameObject.transform))
            return hit.collider.gameObject.transform;
        return null;
    }

    /// <summary>
    /// Placed at 90% of the screen width and 20% of the height, one unit in front of the UI camera.
    /// VaccineDestroy removes it after 4.5 s, clears the call flag and returns to Farm mode.
    /// </summary>
    public void ShowInjectVaccine()
	{
		var objVaccine = Instantiate (Resources.Load<GameObject> ("Prefab/vaccine"));
		objVaccine.transform.SetParent (HomeLayer.uiCamera.transform);
		objVaccine.transform.localScale = new Vector3 (0.15f,0.15f,0.15f);
		objVaccine.transform.localRotation = Quaternion.Euler (350,180,141);
		objVaccine.transform.position = HomeLayer.uiCamera.ScreenToWorldPoint (new Vector3 (Screen.width - Screen.width * 0.1f, Screen.height * 0.2f,1));

		this.StartCoroutine (VaccineDestroy (objVaccine));
	}
    IEnumerator VaccineDestroy(GameObject objVaccine)
    {
        yield return new WaitForSeconds(4.5f);
		Destroy (objVaccine);

        Pet.DisplayNew.IsCalled = false;
		CurGameMode = GameMode.kGameModeFarm;
    }
    /// <summary>
    /// Sets IsBathing on every call; a bubble of size 0.3 is added only in the BATHING state when
    /// the ray hits layer 12.
    /// </summary>
    public void bathing(Vector2 screenPos) {
        System.Random rand = new System.Random();
        var ray = Camera.main.ScreenPointToRay(new Vector3(screenPos.x, screenPos.y, 0));
		curPet.DisplayNew.IsBathing =true;
        RaycastHit hit;
        if (curPet.DisplayNew.State == DonkuCommonBehavior.BehaviorState.BATHING && Physics.Raycast(ray, out hit, float.PositiveInfinity, 1 << 12)) {
            curPet.DisplayNew.addBubble(hit.collider.gameObject, 0.3f);
		}
	}

	public void endBath() {
        curPet.DisplayNew.IsBathing = false;
    }


    /// <summary>
    /// Stopping also clears looking at the hand, and OnCaress is told in both directions. A happy
    /// pet blinks both when the caress starts and when it ends.
    /// </summary>
    private void caress(bool v, Vector2 screenPos) {
		if(!v)
			curPet.DisplayNew.IsLookingPlayerHand = false;
		curPet.DisplayNew.IsCaressing = v;
		curPet.OnCaress (v);
		if(curPet.PetData.IsHappy)
			curPet.DisplayNew.displayEmoji(McPetDef.DonkuEmojiFlag.kEmoji_Blink);
    }

    private float caressDelayTime;
    /// <summary>
    /// The look-at point lies on the screen ray at half the camera-to-pet distance.
    /// </summary>
    private void handleCaressing(Vector2 screenPos) {
        if (!curPet.DisplayNew.IsCaressing)
            return;
        var ray = Camera.main.ScreenPointToRay(screenPos);
        var pos = Helper.ScreenToWorldPoint(Camera.main, screenPos, Vector3.Distance(Camera.main.transform.position, curPet.transform.position) / 2);
        curPet.DisplayNew.setCaressingLookAtRatio(pos);

    }

	/// <summary>
	/// Spawned 1.5 units above worldpos and facing the camera's rotation. SetParent with
	/// worldPositionStays false comes after the position is set, so those values become local
	/// coordinates under this object. The sprite name pads the reference id to three digits, so id
	/// 7 gives "f007". The catching flag is set only when throwFood accepts.
	/// </summary>
	public void thrownFoodToWorld(ItemData item, Vector3 velocity, Vector3 worldpos) {
        GameObject food = Instantiate(Resources.Load<GameObject>("Prefab/food"));
		Vector3 pos = new Vector3 (worldpos.x, worldpos.y + 1.5f, worldpos.z);
		food.transform.position = pos;
		food.transform.rotation = Camera.main.transform.rotation;
        food.transform.SetParent(gameObject.transform, false);
        food.GetComponent<ItemCollisionHandler>().setItemID(System.Convert.ToInt32(item.ID));
        food.GetComponent<Rigidbody>().velocity = velocity;
        food.GetComponent<SpriteRenderer>().sprite = Instantiate(CCSpriteController.Instance.getSpriteByName(string.Format("f{0:000}", item.ReferenceId)));
		curPet.DisplayNew.IsLookingPlayerHand = false;
		if (curPet.DisplayNew.throwFood(food.transform, velocity, food.transform.position))
		{
			curPet.DisplayNew.IsCatchingFood = true;
		}
    }

	/// <summary>
	/// Checks in order: the shared debounce, busy and sick checks (only when the facility is
	/// empty), the queue HUD for unconfirmed selections of templates without a scene, capacity, and
	/// a path test. The HUD's add button comes back through didSelectedFacilityConfirmed with the
	/// stored bounds and confirmed true.
	/// </summary>
	public bool didSelectedFacility(FarmFacilityHandler facility, Coordinate2D triggerMin, Coordinate2D triggerMax, bool confirmed = false) {
        if (TimeSpanAccurate.ToAccurateMillisecondF (DateTime.UtcNow - lastClicktime) < 10)
			return false;
		lastClicktime = DateTime.UtcNow;
		hasPath = false;
		if (facility.Facility == null)
			return false;
		var playerData = PlayerDataManager.Instance.PlayerData;
		McPet petdata = playerData.CurrentPet;
		if (facility.InUseDonkus.Count == 0) {
			if (petdata.ExerciseId > 0 || petdata.IsSleeped) {
				NotificationHelper.Instance.notice ("Event/BusyPetEvent");
				return false;
			}
			if (petdata.IsSick) {
				if (petdata.ExerciseId > 0 || petdata.IsSleeped)
					NotificationHelper.Instance.notice ("Event/BusyPetEvent");
				else
					NotificationHelper.Instance.notice ("Event/FirstAidFirstEvent");
				return false;
			}
		}

        if (!confirmed)
        {
            FarmFacilityTempate template = facility.template as FarmFacilityTempate;
            if (!template || String.IsNullOrEmpty(template.SceneName))
            {
                facilityPos1 = triggerMin;
                facilityPos2 = triggerMax;
                ShowQueueHUD(facility);
                return false;
            }
        }

		// A full facility fails; the queue HUD appears when capacity exceeds one or someone is
		// already inside.
		if (petdata == null || facility.Facility.MaxPeople <= facility.InUseDonkus.Count) {
			if (facility.Facility.MaxPeople > 1 || facility.InUseDonkus.Count > 0)
				ShowQueueHUD (facility);
			return false;
		}

        if (curPet == null)
            return false;
        hasPath = Builder.FarmPathFinder.HasPath(farm, curPet.transform.position, triggerMin, triggerMax);
        if (!hasPath) {
			NotificationHelper.Instance.notice ("Event/BlockWayEvent");
            return false;
		}
		return this.curPet.DisplayNew.SelectFacility(facility, triggerMin, triggerMax, false, false);
	}


    /// <summary>
    /// Trigger bounds saved by an unconfirmed selection, replayed when the queue HUD is confirmed.
    /// </summary>
    private Coordinate2D facilityPos1;
    private Coordinate2D facilityPos2;

    /// <summary>
    /// The current pet must exist, be awake, be healthy and not be exercising; the replayed call is
    /// still subject to the 10 ms debounce.
    /// </summary>
    public bool didSelectedFacilityConfirmed(FarmFacilityHandler facility)
    {
        var playerData = PlayerDataManager.Instance.PlayerData;
        McPet petdata = playerData.CurrentPet;
        if (petdata != null && !petdata.IsSleeped && !petdata.IsSick && petdata.EndExerciseTime <= 0)
            return didSelectedFacility(facility, facilityPos1, facilityPos2, true);
        return false;
    }

	/// <summary>
	/// Used by Start for pets resuming a facility; only sleep blocks it.
	/// </summary>
	public bool didSelectedFacility(RuntimeDonku petInstance, FarmFacilityHandler facility) {
        if (petInstance.PetData.IsSleeped)
            return false;
		return petInstance.DisplayNew.SelectFacility(facility, Coordinate2D.zero, Coordinate2D.zero, true, true);
	}

    /// <summary>
    /// Only in camera mode 2, which Farm and GrowFarm select; the HUD receives a copy of the ids
    /// currently in use.
    /// </summary>
    void ShowQueueHUD(FarmFacilityHandler facility)
	{
		if (cameraLerp.CurrentMode != 2)
			return;
		
		var queueList = new List<int> (facility.InUseDonkus);
		var queueHUD = (DonkuQueueHUD)HUDController.createHUD("", "", "DonkuQueueHUD", HUD.HUDType.kCustom);
		queueHUD.SetOnClickAddListener (OnClickAddBtnQueueHUD);
		queueHUD.SetQueue (queueList, facility);
		HUDController.Instance.pushHUD (queueHUD, true);
	}

	void OnClickAddBtnQueueHUD(DonkuQueueHUD hud, FarmFacilityHandler facility){
        didSelectedFacilityConfirmed(facility);
    }

    /// <summary>
    /// Uses _self.farm, so it also works when called through the static Poo; the free location is
    /// flattened to XZ for the player's poo data.
    /// </summary>
    public void SpawnPoo(Vector3? position = null)
    {
        Vector3 pooPosition = Vector3.zero;
        if (position != null)
            pooPosition = FarmPathFinder.FindFirstFreeLocation(_self.farm, position.Value);
        else
            pooPosition = FarmPathFinder.FindFirstFreeLocation(_self.farm);
        var playerData = PlayerDataManager.Instance.PlayerData;
        playerData.Poo.SpawnPoo(VectorMapper.FromXZ(pooPosition));
    }

    /// <summary>
    /// Static, so requests made before any GameWorld exists survive until Start spawns them.
    /// </summary>
    static readonly Queue<Vector3?> pooPositions = new Queue<Vector3?>();

    void SpawnEnqueuedPoos()
    {
        while (pooPositions.Count > 0)
            SpawnPoo(pooPositions.Dequeue());
    }

    public static void Poo(Vector3? position = null)
    {
        if (_self != null)
            _self.SpawnPoo(position);
        else
            pooPositions.Enqueue(position);
    }

	/// <summary>
	/// Only in camera mode 2. The player data, curPet, camera target and event are updated first; a
	/// sleeping pet, or one exercising at the gym, gets no camera aim. The pet is added to the list
	/// if it is missing.
	/// </summary>
	public void ChangeDonku (RuntimeDonku donku){
		if (cameraLerp.CurrentMode != 2)
			return;

		PlayerDataManager.Instance.PlayerData.CurrentPetID = donku.PetData.UID;
        curPet = donku;
		cameraHandler.target = curPet.CameraTargetLocator;
        if (OnCurrentPetChanged != null)
            OnCurrentPetChanged(donku);
        var petData = donku.PetData;
		if (petData.IsSleeped || (petData.EndExerciseTime > 0 && petData.ExerciseInstanceId <= 0))
			return;

		switch (cameraLerp.CurrentMode) {
		case 2:
			var farmCamHandler = cameraLerp.ActiveCameraHandler as FarmCameraController;
			if (farmCamHandler)
				farmCamHandler.Aim = curPet.transform.position;
			break;
		}

        if (!currentPetList.Contains(donku))
            currentPetList.Add(donku);
	}

	/// <summary>
	/// A pet with no runtime object was deferred; the camera is pinned to its bed (902) or gym
	/// (901) target, and curPet becomes null, so Pet is null and CallDonku refuses until it spawns.
	/// </summary>
	public void ChangeDonku(int petUid){
		if (cameraLerp.CurrentMode != 2)
			return;

        var rtDonku = currentPetList.Find(inst => inst.PetData.UID == petUid);
        if (rtDonku) {
    		ChangeDonku(rtDonku);
    		return;
        }

		var playerData = PlayerDataManager.Instance.PlayerData;
		var petData = playerData.GetPetByID (petUid);

		switch (cameraLerp.CurrentMode) {
		case 2:
			if (petData.IsSleeped)
                PinCameraTo(902, petUid);
			else if (petData.ExerciseId > 0 && petData.ExerciseInstanceId <= 0)
                PinCameraTo(901, petUid);
			break;
		}

		playerData.CurrentPetID = petData.UID;
        curPet = null;
	}

    /// <summary>
    /// A FarmFacilityHandler gives a per-pet target; otherwise the handler's own transform is used.
    /// Any missing piece aborts without changing the aim.
    /// </summary>
    private void PinCameraTo(int instanceId, int petUid) {
        var farmCamHandler = cameraLerp.ActiveCameraHandler as FarmCameraController;
        if (!farmCamHandler)
            return;
        var facility = farm.FindInstance(instanceId);
        if (!facility)
            return;
        var monob = facility.Handler as UnityEngine.MonoBehaviour;
        FarmFacilityHandler fc = monob as FarmFacilityHandler;
        Transform target;
        if (fc)
            target = fc.GetTargetPosition(petUid);
        else {
            if (!monob)
                return;
            target = monob.transform;
        }
        if (!target)
            return;
        farmCamHandler.Aim = target.position;
    }
}
