/*
 * Drives one pet's on-farm behavior as a per-frame state machine. Update reads flags raised by
 * outside callers and pet events (called, caressing, catching food, bathing, fishing, facility
 * trips, sleep, sickness) and picks the next BehaviorState in a fixed priority order for each
 * state. doChangeState then runs leaveState for the old state and enterState for the new one.
 * Those hooks set animator parameters, start DOTween motions, plan paths into _nextDecidedPath and
 * reset timePassed. displayUpdate then moves, turns and aims the head for whatever state is
 * current. Most members dereference _aniCtrl and currentPet without null checks, so
 * setAnimatorController and currentPet must be set before Start, and Update does nothing until
 * resume clears _isPause.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;

public class DonkuCommonBehavior : DonkuAIBaseBehavior
{
	/// <summary>
	/// Every value lives in _state and normally changes only through doChangeState, which runs the
	/// leave and enter hooks. The State setter assigns _state directly and skips both hooks.
	/// </summary>
	public enum BehaviorState
	{
		NONE,
		IDLE_STAND,
		IDLE_MOVING,
		IDLE_TURN_AROUND,
		IDLE_CIRCULAR_MOTION,
		IDLE_SLOW_MOVING,
		LOOKING_AT_PLAYER,
		COMING,
		LEAVING,
		IN_FRONT_OF_PLAYER,
		BEING_CARESS,
		BATHING,
		SLEEP,
		CATCHING_FOOD,
		CATCHED_FOOD,
		HAPPY_DANCING,
		SLASHED,
		EVOLUTION,
		PLAYING_FOOTBALL,
		INJECT_VACCINE,
		READING,
		GO_TO_OTHER_FACILITY,
		GOING_TO_FACILITY,
		IN_FRONT_OF_FACILITY,
		FISHING_IDLE,
		FISHING_FISHED,
		WAIT_FOR_ANIMATION_FINISH,
		SELFIE_IDLE,
		SELFIE_RANDOM_MOVING,
		SELFIE_COMING,
		SELFIE_IN_FRONT_OF_PLAYER
	}

	/// <summary>
	/// Update casts the int from decideIdleActionAbstract to this enum, so member order fixes the
	/// mapping from idle-table ActionID to action: 0 is MOVE, 4 is HAPPY_TURN_AROUND, 5 is
	/// HAPPY_DANCE. Update handles only MOVE, HAPPY_TURN_AROUND and HAPPY_DANCE by name. Every
	/// other value, including IDs beyond the enum, falls to IDLE_MOVING.
	/// </summary>
	public enum IdleAction
	{
		MOVE,
		SLOW_MOVE,
		TURN_AROUND,
		CIRCULAR_MOTION,
        HAPPY_TURN_AROUND,
        HAPPY_DANCE,
        AR_INTERACTION
	}

	/// <summary>
	/// Holds the parameters of a circle that a DOTween float tween sweeps through. The tween writes
	/// the angle in radians and then calls move, which places the rigidbody on the circle and turns
	/// the transform along it.
	/// </summary>
	public class DOTweenCircularMove
	{
		public Vector3 center;
		public float radius;
		public float angle;

		Transform _refT;
		Rigidbody _refR;
		public DOTweenCircularMove(Vector3 c, float r, Transform t, Rigidbody rb)
		{
			this.center = c;
			this.radius = r;
			this.angle = 0;
			_refT = t;
			_refR = rb;
		}

		/// <summary>
		/// Puts the body at center + (sin angle, 0, cos angle) * radius, so angle 0 is the +Z side
		/// of the center. The yaw is set to angle in degrees plus 90, which is the tangent for a
		/// growing angle. Example: at angle 0 the pet sits at center + (0, 0, radius) and faces +X,
		/// which is the direction it moves as the angle rises.
		/// </summary>
		public void move()
		{
			// Position goes through Rigidbody.MovePosition while rotation is written straight to
			// the transform, so both must refer to the same object.
			_refR.MovePosition(center + new Vector3(Mathf.Sin(angle), 0, Mathf.Cos(angle)) * radius);
			_refT.rotation = Quaternion.Euler(0, angle / Mathf.PI * 180.0f + 90, 0);
		}
	}

	private readonly Vector3 NORMAL_INIT_POS = new Vector3(0.0f, 0.0f, 2.8f);
	/// <summary>
	/// MOVABLE_CENTER and MOVABLE_RADIUS define the roaming disc. decideIdleActionAbstract forces a
	/// MOVE when the pet is outside it, and IDLE_SLOW_MOVING bends the heading back when it drifts
	/// past it.
	/// </summary>
	private readonly Vector3 MOVABLE_CENTER = new Vector3(0.0f, 0.0f, 3.0f);
	/// <summary>
	/// Range in world units for the random step length chosen on entering IDLE_MOVING.
	/// </summary>
	private const float MOVE_MIN_DISTANCE = 0.3f;
	private const float MOVE_MAX_DISTANCE = 3.0f;
	private const float MOVABLE_RADIUS = 7.5f;
	/// <summary>
	/// Default value of moveSpeed, in units per second, used to follow path waypoints and to time
	/// the circular idle tween.
	/// </summary>
	private const float MOVE_SPEED = 2.6f;
	/// <summary>
	/// Duration in seconds of the DOLookAt and DORotate turns in IDLE_TURN_AROUND and at the start
	/// of IDLE_CIRCULAR_MOTION.
	/// </summary>
	private const float TURN_AROUND_TIME = 0.45f;

	private const float UPSET_MOVE_SPEED = 1.6f;
	/// <summary>
	/// Fixed forward speed, in units per second, used by IDLE_SLOW_MOVING instead of moveSpeed.
	/// </summary>
	private const float UPSET_SLOW_MOVE_SPEED = 0.45f;
	private const float UPSET_TURN_AROUND_TIME = 1.5f;

	/// <summary>
	/// Range in seconds for the random wait that enterState(IDLE_STAND) draws into nextChangeTime
	/// before the next idle action.
	/// </summary>
	private const float IDLE_MIN_TIME = 1.0f;
	private const float IDLE_MAX_TIME = 8.0f;
	/// <summary>
	/// Range for the radius of the circle walked in IDLE_CIRCULAR_MOTION.
	/// </summary>
	private const float CIRCULAR_MIN_RADIUS = 1.5f;
	private const float CIRCULAR_MAX_RADIUS = 2.5f;

	private const float LOOKING_PLAYER_TURN_AROUND_TIME = 0.5f;
	/// <summary>
	/// Turning is capped at this many degrees per second by dividing it by the remaining angle to
	/// get a lerp fraction, as in displayUpdate.
	/// </summary>
	private const float LOOK_PLAYER_TURN_MAX_SPEED = 360f;
	/// <summary>
	/// Used both as the per-frame step of the look-at blends (new = 0.05 * target + 0.95 * old) and
	/// as the turn cap while facing food near the eat position.
	/// </summary>
	private const float LOOK_PLAYER_AIMING_RATIO = 0.05f;
	/// <summary>
	/// Seconds over which leaveState fades lookAtWeight to zero after caressing or catching food.
	/// </summary>
	private const float LOOK_AWAY_TURN_TIME = 0.4f;

    /// <summary>
    /// Range in seconds for a dance started from IDLE_STAND. It is written into nextChangeTime
    /// before entering HAPPY_DANCING.
    /// </summary>
    private const float DANCING_MIN_TIME = 7.0f;
    private const float DANCING_MAX_TIME = 15.0f;
    private const float IN_FRONT_OF_PLAYER_Z = 2.0f;
    private const float IN_FRONT_OF_PLAYER_IDLE_TIME = 5.0f;
    private const float FAST_TURN_AROUND_TIME = 0.3f;
    /// <summary>
    /// Used as the football play duration: enterState(PLAYING_FOOTBALL) writes it into
    /// nextChangeTime.
    /// </summary>
    private const float IN_FRONT_OF_FACILITY_TIME = 10.0f;

    /// <summary>
    /// Seconds after which BEING_CARESS and BATHING set _isPlayedExcitingSE, and set it only once
    /// per entry.
    /// </summary>
    private const float PLAY_EXCITING_SE_TIME = 5.0f;

    /// <summary>
    /// While timePassed is under EAT_LOOK_AT_ITEM_TIME, CATCHING_FOOD only turns toward the flying
    /// item. Within START_EAT_FACE_TO_ITEM_DISTANCE of the eat position it switches to facing
    /// against the flight direction. CHASE_FOOD_MOVE_SPEED scales the approach step.
    /// </summary>
    private const float EAT_LOOK_AT_ITEM_TIME = 0.27f;
    private const float START_EAT_FACE_TO_ITEM_DISTANCE = 0.8f;
    private const float CHASE_FOOD_MOVE_SPEED = 9.0f;

    /// <summary>
    /// Current state. Only doChangeState and the State setter change it, and doChangeState assigns
    /// it after enterState has run.
    /// </summary>
    [SerializeField]
    protected BehaviorState _state;
    /// <summary>
    /// Set just before IDLE_STAND calls SelectFacility for the bed, so that SelectFacility skips
    /// exercise registration. SelectFacility reads it and clears it on every call, whether the trip
    /// is accepted or not.
    /// </summary>
    bool _isGoToSleep = false;
    /// <summary>
    /// Seconds spent in the current state. Every enterState call resets it to 0, and some Update
    /// branches also zero it to hold off a timeout. Timed states compare it with nextChangeTime or
    /// with fixed limits.
    /// </summary>
    [SerializeField]
    private float timePassed;
    /// <summary>
    /// Deadline in seconds for the timed states. It is set by IDLE_STAND entry, the dance choice,
    /// and the football and food-catch entries. Other timed states use whatever value is left in
    /// it.
    /// </summary>
    [SerializeField]
    private float nextChangeTime;
    /// <summary>
    /// Pet data this behavior acts on. Setters, Update branches and state hooks dereference it
    /// directly, so it must be set before updates begin.
    /// </summary>
    public McPet currentPet;

    public float MoveSpeed { get { return moveSpeed; } set { moveSpeed = value; } }
    /// <summary>
    /// Read by path following in displayUpdate and by the circular tween duration. Changing it
    /// mid-tween does not change a circular tween already running.
    /// </summary>
    protected float moveSpeed = MOVE_SPEED;

    GameObject vaccine;
	Camera petCamera;
	private Transform footballTrans;
	private Transform mainCamLocator;

	/// <summary>
	/// Corners of the facility's trigger area and the handler chosen by SelectFacility.
	/// enterState(GOING_TO_FACILITY) passes the corners to FindPath, and the facility states use
	/// the handler.
	/// </summary>
	internal Coordinate2D facilityPos1;
	internal Coordinate2D facilityPos2;
	internal FarmFacilityHandler targetFacility;
	/// <summary>
	/// forceGoToFacility allows a teleport when no path is found. goToFacilityImmediately skips
	/// path search entirely and is cleared once the teleport happens.
	/// </summary>
	internal bool forceGoToFacility;
	internal bool goToFacilityImmediately;
	/// <summary>
	/// Item spawned on the pet's mount while it is in front of a facility.
	/// leaveState(IN_FRONT_OF_FACILITY) destroys it.
	/// </summary>
	private GameObject facilityItemInstance;
	/// <summary>
	/// NaN in x marks "no position stored". Path planning stores the last path point here, the spot
	/// beside the facility. The facility states move the pet back to it, computing it with
	/// FindFirstFreeLocation when it is still NaN.
	/// </summary>
	private Vector3 facilityTargetBesides = new Vector3(float.NaN, float.NaN, float.NaN);

	/// <summary>
	/// Screen coordinate and direction recorded by slash. enterState(SLASHED) uses them for the hit
	/// particle and for which side the head turns to.
	/// </summary>
	private Vector2 slashedCoord = Vector2.zero;
	private Vector2 slashDirection = Vector2.zero;

	private bool isCalled;
	/// <summary>
	/// Each public flag setter calls statusFlagChanged before storing the value. Only these setters
	/// update the matching animator bools, such as isCalled, isLookingPlayer and isCaressing.
	/// Direct writes to the private fields elsewhere in this class leave the animator bools as they
	/// were.
	/// </summary>
	public bool IsCalled { get { return isCalled; } set { statusFlagChanged(); isCalled = value; _aniCtrl.SetAnimatorConditionBool("isCalled", value); } }
	private bool isLookingPlayerHand;
	public bool IsLookingPlayerHand { get { return isLookingPlayerHand; } set { statusFlagChanged(); isLookingPlayerHand = value; _aniCtrl.SetAnimatorConditionBool("isLookingPlayer", value); } }
	private bool isCatchingFood;
	public bool IsCatchingFood { get { return isCatchingFood; } set { statusFlagChanged(); isCatchingFood = value; } }
	private bool isBathing;
	public bool IsBathing { get { return isBathing; } set { statusFlagChanged(); isBathing = value; } }
	private bool isCaressing;
	public bool IsCaressing { get { return isCaressing; } set { statusFlagChanged(); isCaressing = value; _aniCtrl.SetAnimatorConditionBool("isCaressing", isCaressing); } }
	private bool isSleeping;
	public bool IsSleeping { get { return isSleeping; } }
	private bool isSick;
	public bool IsSick { get { return isSick; } }
	private bool isInjectVaccine;
	public bool IsInjectVaccine { get { return isInjectVaccine; } }
	private bool isCatchedFood;
	/// <summary>
	/// The catch and drop flags are accepted only while in CATCHING_FOOD. Setting them in any other
	/// state is ignored, including the statusFlagChanged call.
	/// </summary>
	public bool IsCatchedFood { get { return isCatchedFood; } set { if (_state != BehaviorState.CATCHING_FOOD) return; statusFlagChanged(); isCatchedFood = value; } }
	private bool isFoodDropped;
	public bool IsFoodDropped { get { return isFoodDropped; } set { if (_state != BehaviorState.CATCHING_FOOD) return; statusFlagChanged(); isFoodDropped = value; } }
	private bool isSlashed;
	/// <summary>
	/// Accepted only in IN_FRONT_OF_PLAYER, so a slash in any other state stores its coordinates
	/// but starts no SLASHED transition.
	/// </summary>
	public bool IsSlashed { get { return isSlashed; } set { if (_state != BehaviorState.IN_FRONT_OF_PLAYER) return; statusFlagChanged(); isSlashed = value; } }
	private bool isEvoluting;
	public bool IsEvoluting { get { return isEvoluting; } set { statusFlagChanged(); isEvoluting = value; } }
	private bool isFootballing;
	private bool isCancelGoingFacility;
	/// <summary>
	/// Accepted only while GOING_TO_FACILITY. Update reads it on the next frame, releases the
	/// facility slot and returns to IDLE_STAND.
	/// </summary>
	public bool IsCancelGoingFacility { get { return isCancelGoingFacility; }
        set { if (_state != BehaviorState.GOING_TO_FACILITY) return;
            statusFlagChanged(); isCancelGoingFacility = value; } }
	private bool isGoingFacility;
	public bool IsGoingFacility { get { return isGoingFacility; } }
	private bool isFeedMilk;
	public bool IsFeedMilk { get { return isFeedMilk; } set { statusFlagChanged(); isFeedMilk = value; } }
	private bool isFishing;
	public bool IsFishing { get { return isFishing; } set { statusFlagChanged(); isFishing = value; } }
	private bool isFishingFished;
	public bool IsFishingFished { get { return isFishingFished; } set { statusFlagChanged(); isFishingFished = value; } }

	/// <summary>
	/// Raised by tween callbacks and by path following when motion ends. The Update branch that
	/// consumes it also clears it.
	/// </summary>
	public bool finishMoving;
	public bool IsFinishMoving { get { return finishMoving; } }
    /// <summary>
    /// Raised when the COMING path queue runs out, or by MoveToPosition when no route exists.
    /// Update clears it on the move to IN_FRONT_OF_PLAYER.
    /// </summary>
    private bool finishComing;
	public bool IsFinishComing { get { return finishComing; } }
	/// <summary>
	/// Raised by enterState when a facility is not allowed, has no path, or is in use. The next
	/// Update clears it, plays the slapping trigger and returns to IDLE_STAND.
	/// </summary>
	private bool isNoRoute;
	public bool IsNoRoute { get { return isNoRoute; } }

    /// <summary>
    /// Fetched in Awake. setNormal, setUpset and setHappy write offsets to its indices 0 to 2.
    /// </summary>
    SimplePixelOffsetMapper eyenode;
    McPetDef.DonkuEmojiFlag currentEmojiFlag;
    
    private void Awake()
    {
        eyenode = GetComponent<SimplePixelOffsetMapper>();
    }

    public Vector3[] _debugPath;

    bool isFront;
    
    /// <summary>
    /// Reset when entering BEING_CARESS or BATHING and set once timePassed passes
    /// PLAY_EXCITING_SE_TIME, so it flips at most once per entry.
    /// </summary>
    bool _isPlayedExcitingSE;

    bool _dontLookAround;

    int _arAnimID;

    Vector3 _nextDecidedDir;
    Vector3 _nextDecidedPos;
    /// <summary>
    /// Waypoints still to walk, in order. displayUpdate peeks at the front, drops points within 0.1
    /// units and raises the finish flags when the queue is empty.
    /// </summary>
    Queue<Vector3> _nextDecidedPath = new Queue<Vector3>();
    /// <summary>
    /// Smoothed head look-at target written to the animator. The look-at helpers ease it toward the
    /// real target a little each frame.
    /// </summary>
    Vector3 _focusingPos;
    Vector3 _itemLookingAtPos;
    /// <summary>
    /// Results of throwFood: where and when the item reaches eatHeight, its horizontal flight
    /// direction, and the eat position a mouth-offset further along that direction.
    /// </summary>
    public Vector3 _itemLandPos = Vector3.zero;
    public Vector3 _proposeEatPos = Vector3.zero;
    public Vector3 _itemflyDir = Vector3.zero;
    public float _itemLandTime = -1;

    Vector3 _caressingLookAtPos = Vector3.zero;

    Transform _itemTransform;
    /// <summary>
    /// Fade of lookAtWeight started when leaving caress or food catching. Entering
    /// LOOKING_AT_PLAYER kills it so the fade cannot pull the new look-at weight to zero.
    /// </summary>
    Tweener _lookAwayTweener;
    
    [SerializeField]
    private float eatHeight = 1.18f;
    [SerializeField]
    private float mouthFrontOffset = 0.4f;
    public BehaviorState State { get { return _state; } set { _state = value; } }
    
    AnimatorController _aniCtrl;
    
    /// <summary>
    /// 設定要控制模型的animator
    /// </summary>
    /// <param name="c"></param>
    public void setAnimatorController(AnimatorController c)
    {
        _aniCtrl = c;
    }

    public AnimatorController GetAnimatorController()
    {
        return _aniCtrl;
    }

    DonkuVoiceMgr _voice;
    public void SetVoiceMgr(DonkuVoiceMgr mgr)
    {
        _voice = mgr;
    }
    public DonkuVoiceMgr GetVoiceMg()
    {
        return _voice;
    }

    /// <summary>
    /// Subscribed in Start and removed in OnDestroy so the pair stays balanced. It takes no action.
    /// </summary>
    private void OnValuesUpdated(McPetDef.UpdatedProperty key, Dictionary<string, object> data)
    {
        
    }

    /// <summary>
    /// Starts true, so Update returns at once until resume is called.
    /// </summary>
    bool _isPause = true;
    public void pause()
    {
        _isPause = true;
        _aniCtrl.Pause();
    }

    /// <summary>
    /// Lets Update run again and resumes the animator. For a bound pet it then repeats the same
    /// Hygiene reassignment and emotion display call that Start makes after subscribing.
    /// </summary>
    public void resume()
    {
        _isPause = false;
        _aniCtrl.Resume();
        // Update the hygiene
        if (currentPet != null)
        {
            currentPet.Hygiene = currentPet.Hygiene; // Doesn't change any stats
            currentPet.TriggerEmotionDisplay();
        }
    }

    /// <summary>
    /// Removes the seven handlers Start added. It uses whatever currentPet holds now, so it matches
    /// Start only if currentPet has not been swapped since.
    /// </summary>
    private void OnDestroy()
    {
        if (currentPet != null)
        {
            currentPet.OnEvolution -= Evolution;
            currentPet.OnUpdate -= OnValuesUpdated;
            currentPet.OnSleep -= OnSleep;
            currentPet.OnAwake -= OnSleepAwake;
            currentPet.OnSick -= OnSick;
            currentPet.OnDirty -= displayDirty;
            currentPet.OnEmojiChanged -= displayEmoji;
        }
    }
    /// <summary>
    /// Looks up the camera locator and football mount first, then init puts the pet in IDLE_STAND.
    /// After subscribing, it calls OnSleep and OnSick directly when the pet is already sleepy or
    /// sick, so the flags match the current status without waiting for an event.
    /// </summary>
    private void Start()
    {
        mainCamLocator = GameWorld.Instance.cameraLocator;
        footballTrans = this.GetComp<Transform>("model/colid_football");

        init();

        if (currentPet != null)
        {
            currentPet.OnEvolution += Evolution;
            currentPet.OnUpdate += OnValuesUpdated;
            currentPet.OnSleep += OnSleep;
            currentPet.OnAwake += OnSleepAwake;
            currentPet.OnSick += OnSick;
            currentPet.OnDirty += displayDirty;
            currentPet.OnEmojiChanged += displayEmoji;

            if (currentPet.IsSleepy)
            {
                OnSleep(currentPet);
            }

            if (currentPet.IsSick)
            {
                OnSick(currentPet);
            }

            // Update the hygiene
            currentPet.Hygiene = currentPet.Hygiene; // Doesn't change any stats
            currentPet.TriggerEmotionDisplay();
        }
    }

    /// <summary>
    /// Does nothing while _ignoreEmotion is true, or when the flag equals the last one applied.
    /// Normal and sad stop both the HAPPY and ANGRY effects. Blink swaps ANGRY for HAPPY, and annoy
    /// swaps HAPPY for ANGRY. Any other flag changes no effect but is still remembered. Example:
    /// Blink then annoy leaves only ANGRY playing, and a second annoy is ignored.
    /// </summary>
    public void displayEmoji(McPetDef.DonkuEmojiFlag flag)
    {
        if (_ignoreEmotion == false && currentEmojiFlag != flag)
        {
            switch (flag)
            {
                case McPetDef.DonkuEmojiFlag.kEmoji_normal:
                    _aniCtrl.StopEmotionEffect(McDef.McPetEmotion.HAPPY);
                    _aniCtrl.StopEmotionEffect(McDef.McPetEmotion.ANGRY);
                    break;
                case McPetDef.DonkuEmojiFlag.kEmoji_sad:
                    _aniCtrl.StopEmotionEffect(McDef.McPetEmotion.HAPPY);
                    _aniCtrl.StopEmotionEffect(McDef.McPetEmotion.ANGRY);
                    break;
                case McPetDef.DonkuEmojiFlag.kEmoji_Blink:
                    Debug.Log("play heart effect");
                    _aniCtrl.StopEmotionEffect(McDef.McPetEmotion.ANGRY);
                    _aniCtrl.PlayEmotionEffect(McDef.McPetEmotion.HAPPY);
                    break;
                case McPetDef.DonkuEmojiFlag.kEmoji_annoy:
                    _aniCtrl.StopEmotionEffect(McDef.McPetEmotion.HAPPY);
                    _aniCtrl.PlayEmotionEffect(McDef.McPetEmotion.ANGRY);
                    break;
                default:
                    break;
            }
            currentEmojiFlag = flag;
        }        
    }


    /// <summary>
    /// Puts the pet idle with a random 1 to 8 second wait. Called from Start before any event
    /// subscription.
    /// </summary>
    void init()
    {
        _state = BehaviorState.IDLE_STAND;
        nextChangeTime = UnityEngine.Random.Range(IDLE_MIN_TIME, IDLE_MAX_TIME);
    }
   

	/// <summary>
	/// Starts true, which turns displayEmoji into a no-op until something sets it false.
	/// </summary>
	public bool _ignoreEmotion = true;
	/// <summary>
	/// 用來檢查狀態是否有改變
	/// </summary>
	private void statusFlagChanged()
	{
		_aniCtrl.SetAnimatorConditionBool("isUpset", currentPet.IsUpset);
	}

	/// <summary>
	/// 因斜砍動作需傳入其屬性
	/// </summary>
	/// <param name="coord"></param>
	/// <param name="dir"></param>
	public void slash(Vector2 coord, Vector2 dir)
	{
		slashedCoord = coord;
		slashDirection = dir;
		IsSlashed = true;
	}

    /// <summary>
    /// Each frame: skip while paused, record the old timePassed for displayUpdate, choose a target
    /// state from the flags, apply it with doChangeState, then run the per-state motion.
    /// </summary>
    private void Update () {
        if (_isPause) return;

        // Captured before the increment so displayUpdate can tell when timePassed crossed a whole
        // second or was reset this frame.
        float curTimePassed = timePassed;
        timePassed += Time.deltaTime;
        BehaviorState decidedState = _state;

        switch (_state)
        {
            // The checks run in priority order, and the first one that is true wins: evolution,
            // called, fish caught, hand watching, food (only with an item), football, facility
            // trip, sleep, bath, fishing, then a random idle action.
            case BehaviorState.IDLE_STAND:
                if (isEvoluting)
                {
                    decidedState = BehaviorState.EVOLUTION;
                    isEvoluting = false;
                }
                else if (isCalled)
                {
                    decidedState = BehaviorState.COMING;
                }
                else if (isFishing && isFishingFished)
                {
                    decidedState = BehaviorState.FISHING_FISHED;
                }
                else if (!isFishing && isLookingPlayerHand)
                {
                    decidedState = BehaviorState.LOOKING_AT_PLAYER;
                }
                else if(!isFishing && isCatchingFood && _itemTransform != null)
                {
                    decidedState = BehaviorState.CATCHING_FOOD;
                }
                else if (!isFishing && isFootballing)
                {
                    isFootballing = false;
                    decidedState = BehaviorState.PLAYING_FOOTBALL;
                }
                else if (isGoingFacility)
                {
                    isGoingFacility = false;
                    decidedState = BehaviorState.GOING_TO_FACILITY;
                }
                else if (isSleeping)
                {
                    // Sleep does not change state this frame. SelectFacility sets isGoingFacility,
                    // and on the next frame the earlier isGoingFacility check leads to
                    // GOING_TO_FACILITY. If the instance or its handler is missing, the pet stays
                    // in IDLE_STAND and the lookup repeats every frame.
                    var sleepFacility = GameWorld.Instance.farm.FindInstance(902);
                    if (sleepFacility)
                    {
                        var sleepHandler = sleepFacility.Handler as FarmFacilityHandler;
                        if (sleepHandler)
                        {
                            _isGoToSleep = true;
							SelectFacility(sleepHandler, sleepHandler.triggerMin, sleepHandler.triggerMax, true, false);
                        }
                    }
                }
                else if (isBathing)
                {
                    decidedState = BehaviorState.BATHING;
                }
                else if (isFishing)
                {
                    decidedState = BehaviorState.FISHING_IDLE;
                }
                else
                {
                    if (!isFishing)
                    {
                        // A random idle action is picked only once the wait drawn on entering
                        // IDLE_STAND has passed.
                        if (timePassed > nextChangeTime)
                        {
                            int action = decideIdleActionAbstract();
                            switch ((IdleAction)action)
                            {
                                case IdleAction.MOVE:
                                    decidedState = BehaviorState.IDLE_MOVING;
                                    break;
                                case IdleAction.HAPPY_TURN_AROUND:
                                    // A happy turn only fires an animator trigger. The state stays
                                    // IDLE_STAND and timePassed is not reset.
                                    displayHappyTurnAround();
                                    break;
                                case IdleAction.HAPPY_DANCE:
                                    decidedState = BehaviorState.HAPPY_DANCING;
                                    // nextChangeTime is set here because enterState(HAPPY_DANCING)
                                    // leaves it alone and only zeroes timePassed. The dance
                                    // therefore runs 7 to 15 seconds unless the pet is called or
                                    // starts watching the hand.
                                    nextChangeTime = UnityEngine.Random.Range(DANCING_MIN_TIME, DANCING_MAX_TIME);
                                    break;
                                default:
                                    // Covers MOVE, SLOW_MOVE, TURN_AROUND, CIRCULAR_MOTION,
                                    // AR_INTERACTION and any unknown ID.
                                    decidedState = BehaviorState.IDLE_MOVING;
                                    break;
                            }
                        }
                    }
                }
                break;

            // Leaves for COMING, LOOKING_AT_PLAYER or CATCHING_FOOD when those flags are set.
            // Otherwise it returns to IDLE_STAND once the nextChangeTime left by the previous
            // state has passed.
            case BehaviorState.IDLE_SLOW_MOVING:
                if (isCalled)
                {
                    decidedState = BehaviorState.COMING;
                }
                else if (isLookingPlayerHand)
                {
                    decidedState = BehaviorState.LOOKING_AT_PLAYER;
                }
                else if (isCatchingFood && _itemTransform != null)
                {
                    decidedState = BehaviorState.CATCHING_FOOD;
                }
                else if (timePassed > nextChangeTime)
                {
                    decidedState = BehaviorState.IDLE_STAND;
                }
                break;
            // A one-frame hop. doChangeState ignores a change to the same state, so passing
            // through here is what makes GOING_TO_FACILITY run leaveState and enterState again and
            // plan a path to the newly selected facility.
            case BehaviorState.GO_TO_OTHER_FACILITY:
                decidedState = BehaviorState.GOING_TO_FACILITY;
                break;
            case BehaviorState.GOING_TO_FACILITY:
                // Exercise only available for general and fish facility
                if (currentPet.ExerciseId <= 0 && !(targetFacility is FishHandler))
                {
                    var template = targetFacility.template as FarmFacilityTempate;
                    if (!template || string.IsNullOrEmpty(template.SceneName))
                    {
                        isCancelGoingFacility = true;
                    }
                }
                // On cancel the pet's slot on the facility is released by UID, the remaining
                // waypoints are dropped and the pet goes back to idle.
                if (isCancelGoingFacility)
                {
                    if (targetFacility != null)
                    {
                        targetFacility.ResetInUseDonku(currentPet.UID);
                    }
                    isCancelGoingFacility = false;
                    _nextDecidedPath.Clear();
                    decidedState = BehaviorState.IDLE_STAND;
                }
                else if (isNoRoute)
                {
                    isNoRoute = false;
                    targetFacility = null;

                    _aniCtrl.SetAnimatorTrigger("isSlapping");

                    decidedState = BehaviorState.IDLE_STAND;
                }
                else if (isGoingFacility)
                {
                    decidedState = BehaviorState.GO_TO_OTHER_FACILITY;
                    isGoingFacility = false;
                }
                else if (finishMoving)
                {
                    decidedState = BehaviorState.IN_FRONT_OF_FACILITY;
                    finishMoving = false;
                }
                else if (isCalled)
                {
                    _nextDecidedPath.Clear();
                    decidedState = BehaviorState.COMING;
                }
                break;
            case BehaviorState.IN_FRONT_OF_FACILITY:
                // Raised when enterState found the facility in use. The pet is put back at the
                // stored beside-position if there is one, and its rotation keeps only its yaw, so
                // (10, 45, 5) becomes (0, 45, 0).
                if (isNoRoute)
                {
                    isNoRoute = false;

                    if (!float.IsNaN(facilityTargetBesides.x))
                        transform.position = facilityTargetBesides;
                    transform.rotation = Quaternion.Euler(Vector3.Scale(transform.eulerAngles, new Vector3(0.0f, 1.0f, 0.0f)));

                    _aniCtrl.SetAnimatorTrigger("isSlapping");

                    decidedState = BehaviorState.IDLE_STAND;
                }
                else if (targetFacility is BathHandler)
                {
                    UnityEngine.Debug.Log("Entered bath mode");
                    isBathing = true;
                    decidedState = BehaviorState.BATHING;
                }
                else if (targetFacility is FishHandler)
                {
                    UnityEngine.Debug.Log("Entered fish mode");
                    isFishing = true;
                    decidedState = BehaviorState.FISHING_IDLE;
                }
                // Other facility
                else
                {
                    // Only facilities without a BuffAttribute can be left early for a call or
                    // another trip. The break exits the switch, which also skips the exercise-end
                    // check below.
                    if (targetFacility.Facility.BuffAttribute == null)
                    {
                        if (isCalled)
                        {
                            decidedState = BehaviorState.COMING;
                            break;
                        }
                        else if (isGoingFacility)
                        {
                            isGoingFacility = false;
                            decidedState = BehaviorState.GOING_TO_FACILITY;
                            break;
                        }
                    }
                    // Check if it has done exercise yet
                    if (currentPet.ExerciseId <= 0 && !currentPet.IsSleeped)
                    {
                        UnityEngine.Debug.Log("End Exercise Trigger");

                        // The beside-position is computed from the target position only when path
                        // planning did not already store one.
                        if (float.IsNaN(facilityTargetBesides.x))
                            facilityTargetBesides = Builder.FarmPathFinder.FindFirstFreeLocation(targetFacility.Parent.farmManager, targetFacility.GetTargetPosition(currentPet.UID).position);
                        transform.position = facilityTargetBesides;
                        transform.rotation = Quaternion.Euler(Vector3.Scale(transform.eulerAngles, new Vector3(0.0f, 1.0f, 0.0f)));
                        currentPet.UseFacility(targetFacility.Facility);
                        decidedState = BehaviorState.IDLE_TURN_AROUND;
                        targetFacility.OnReset(this);
                        currentPet.ExerciseId = -1;
                        currentPet.ExerciseInstanceId = -1;
                        currentPet.EndExerciseTime = 0.0f;
                        targetFacility = null;
                    }
                }
                break;
            case BehaviorState.IDLE_MOVING:
                if (isCalled)
                {
                    decidedState = BehaviorState.COMING;
                }
                else if (finishMoving)
                {
                    decidedState = BehaviorState.IDLE_STAND;
                    finishMoving = false;
                }
                break;
            // For the turn-around and circular states, finishMoving comes from the OnComplete
            // callbacks of the tweens started in enterState.
            case BehaviorState.IDLE_TURN_AROUND:
                if (finishMoving)
                {
                    decidedState = BehaviorState.IDLE_STAND;
                    finishMoving = false;
                }
                break;
            case BehaviorState.IDLE_CIRCULAR_MOTION:
                if (finishMoving)
                {
                    decidedState = BehaviorState.IDLE_STAND;
                    finishMoving = false;
                }
                break;
            case BehaviorState.SLEEP:
                // isSleeping is cleared by OnSleepAwake. leaveState(SLEEP) then plays the wake-up
                // effects.
                if (!isSleeping)
                {
                    decidedState = BehaviorState.IDLE_STAND;
                }
                break;
            // A new facility trip takes precedence. Otherwise the pet arrives in front of the
            // player once finishComing is raised. If the call is withdrawn first, the pet drops
            // its path and turns around.
            case BehaviorState.COMING:
                if (isGoingFacility)
                {
                    decidedState = BehaviorState.GO_TO_OTHER_FACILITY;
                    isGoingFacility = false;
                }
                else if (finishComing)
                {
                    decidedState = BehaviorState.IN_FRONT_OF_PLAYER;
                    finishComing = false;
                    currentPet.IsInFrontOfPlayer = true;
                }
                else if (!isCalled)
                {
                    decidedState = BehaviorState.IDLE_TURN_AROUND;
                    _nextDecidedPath.Clear();
                }
                break;
            case BehaviorState.IN_FRONT_OF_PLAYER:
                // Evolution goes first, then vaccination (which needs both the sick and vaccine
                // flags), a facility trip, a slash, and a withdrawn call. Only while still called
                // are the interaction flags checked, in the order hand, food, caress, bath, fish.
                if (isEvoluting)
                {
                    decidedState = BehaviorState.EVOLUTION;
                    isEvoluting = false;
                }
                else if (isSick && isInjectVaccine)
                {
                    decidedState = BehaviorState.INJECT_VACCINE;
                    isSick = false;
                    isInjectVaccine = false;
                }
                else if (isGoingFacility)
                {
                    isCalled = false;
                    isGoingFacility = false;
                    decidedState = BehaviorState.GO_TO_OTHER_FACILITY;
                }
                else if (isSlashed)
                {
                    decidedState = BehaviorState.SLASHED;
                }
                else if (!isCalled)
                {
                    isCalled = false;
                    decidedState = BehaviorState.IDLE_TURN_AROUND;
                }
                else
                {
                    // Do not execute idle animation
                    if (isFeedMilk)
                    {
                        timePassed = 0;
                    }

                    if (isLookingPlayerHand)
                    {
                        timePassed = 0;
                        decidedState = BehaviorState.LOOKING_AT_PLAYER;
                    }
                    else if (isCatchingFood)
                    {
                        timePassed = 0;
                        decidedState = BehaviorState.CATCHING_FOOD;
                    }
                    else if (isCaressing)
                    {
                        timePassed = 0;
                        decidedState = BehaviorState.BEING_CARESS;
                    }
                    else if (isBathing)
                    {
                        decidedState = BehaviorState.BATHING;
                    }
                    else if (isFishing)
                    {
                        decidedState = BehaviorState.FISHING_IDLE;
                    }
                }
                break;
            case BehaviorState.BEING_CARESS:
                // When the caress ends, the pet returns to IN_FRONT_OF_PLAYER.
                // leaveState(IN_FRONT_OF_PLAYER) kept isCalled true because isCaressing was set
                // when the pet left it.
                if (!isCaressing)
                {
                    timePassed = 0;
                    decidedState = BehaviorState.IN_FRONT_OF_PLAYER;
                }
                break;
            case BehaviorState.BATHING:
                {
                    // Reads the bubble handler each frame and uses it without a null check while
                    // bathing, so bathing needs a BubbleParticleHandler child.
                    var bubbleHandler = GetComponentInChildren<BubbleParticleHandler>();
                    if (!isBathing)
                    {
                        decidedState = BehaviorState.IDLE_TURN_AROUND;
                        isCalled = false;
                        timePassed = 0;
                    }
                    else
                    {
                        if (bubbleHandler.IsBathEnough)
                        {
                            // isBathing is cleared while the state stays BATHING. On the next
                            // frame the branch above sees it false and moves to IDLE_TURN_AROUND,
                            // whose entry resets timePassed again.
                            isBathing = false;
                            displayBathEnough();
                            bubbleHandler.resetAllBubble();
                            bubbleHandler.cleanBubble();//把泡泡清掉
                            decidedState = BehaviorState.BATHING;
                            timePassed = -5;
                        }
                    }
                }
                break;
            case BehaviorState.LOOKING_AT_PLAYER:
                // When hand watching stops: food takes over if pending. Otherwise the pet idles if
                // it is no longer called, or goes back in front of the player if it still is.
                if (!isLookingPlayerHand)
                {
                    if (isCatchingFood)
                    {
                        decidedState = BehaviorState.CATCHING_FOOD;
                    }
                    else if (!isCalled)
                    {
                        decidedState = BehaviorState.IDLE_STAND;
                    }
                    else
                    {
                        decidedState = BehaviorState.IN_FRONT_OF_PLAYER;
                    }
                }
                break;
            case BehaviorState.CATCHING_FOOD:
                // Forces the moving animation every frame for as long as the chase lasts.
                _aniCtrl.SetAnimatorConditionBool("isMoving", true);
			
			
                // The chase ends on a catch, a drop, or a lost item. Unity's overloaded == also
                // treats a destroyed item transform as null here.
                if (isCatchedFood || isFoodDropped || _itemTransform == null)
                {
                    if (isCatchedFood)
                    {
                        displayCatchedFood();
                        isCalled = false;
                        decidedState = BehaviorState.CATCHED_FOOD;
                    }
                    else if (isFoodDropped)
                    {
                        displayFoodDropped();
                        decidedState = BehaviorState.IDLE_STAND;
                        
                    }
                    else
                    {
                        decidedState = BehaviorState.IDLE_STAND;
                    }
                }
                break;
            case BehaviorState.SLASHED:
                if (!isSlashed)
                {
                    timePassed = 0;
                    decidedState = BehaviorState.IN_FRONT_OF_PLAYER;
                }
                break;
            case BehaviorState.EVOLUTION:
                // Evolution waits one second. The scene switch itself is scheduled by the
                // Evolution event handler.
                if (timePassed > 1.0f)
                {
                    decidedState = BehaviorState.IDLE_STAND;
                }
                break;
            case BehaviorState.HAPPY_DANCING:
                if (isLookingPlayerHand)
                {
                    decidedState = BehaviorState.LOOKING_AT_PLAYER;
                }
                else if (isCalled)
                {
                    decidedState = BehaviorState.COMING;
                }
                else
                {
                    if (timePassed > nextChangeTime)
                    {
                        decidedState = BehaviorState.IDLE_STAND;
                    }
                }
                break;
            case BehaviorState.WAIT_FOR_ANIMATION_FINISH:
                // Waits out whatever nextChangeTime was last set, since entering this state does
                // not set one.
                if (timePassed > nextChangeTime)
                {
                    decidedState = BehaviorState.IDLE_STAND;
                }
                break;
			case BehaviorState.PLAYING_FOOTBALL:
				// Ends after the 10 seconds written by enterState(PLAYING_FOOTBALL). Its leave
				// hook then removes the ball.
				if (timePassed > nextChangeTime)
				{
					decidedState = BehaviorState.IDLE_STAND;
				}
				break;
            case BehaviorState.CATCHED_FOOD:
                // Ends after the 1.32 seconds set when entering CATCHED_FOOD.
                if (timePassed > nextChangeTime)
                {
                    decidedState = BehaviorState.IDLE_STAND;
                }
                break;
            case BehaviorState.INJECT_VACCINE:
                // The vaccine animation is given a fixed 4 seconds.
                if (timePassed > 4f)
                {
                    decidedState = BehaviorState.IDLE_STAND;
                }
                break;
            case BehaviorState.FISHING_IDLE:
                // While a fish is caught, the happy-turn trigger is set again every frame. The pet
                // leaves only when isFishing is cleared.
                if (isFishingFished)
                {
                    _aniCtrl.SetAnimatorTrigger("isHappyTurnAround");
                }
                else if (!isFishing)
                {
                    decidedState = BehaviorState.IDLE_TURN_AROUND;
                    isCalled = false;
                }
                break;
        }

        doChangeState(decidedState);

        displayUpdate(curTimePassed);
    }

    /// <summary>
    /// Equal states return early, so re-entering the current state needs an intermediate state such
    /// as GO_TO_OTHER_FACILITY. _state is assigned only after enterState returns, so code run from
    /// enterState, such as MoveToPosition, still reads the previous state.
    /// </summary>
    public void doChangeState(BehaviorState decidedState)
    {
        if (decidedState == _state)     // no need to change state
            return;
        leaveState(_state);
        enterState(decidedState);

        _state = decidedState;
    }
    /// <summary>
    /// Undoes what the state set up: animator bools, tweens, spawned objects and the facility
    /// reservation. Many states need no cleanup.
    /// </summary>
    public void leaveState(BehaviorState state)
    {
        switch (state)
        {
            case BehaviorState.IDLE_STAND:
                break;
                
            case BehaviorState.IDLE_MOVING:
                break;

            case BehaviorState.IDLE_TURN_AROUND:
                break;

            case BehaviorState.IDLE_CIRCULAR_MOTION:
                break;

            case BehaviorState.IDLE_SLOW_MOVING:
                break;

            case BehaviorState.LOOKING_AT_PLAYER:
                break;

            case BehaviorState.COMING:
                break;

            case BehaviorState.LEAVING:
                break;

            // Waking clears the sleeping bool, swaps the sleep effect for the bubble effect, and
            // fires the awaken trigger.
            case BehaviorState.SLEEP:
                _aniCtrl.SetAnimatorConditionBool("isSleeping", false);
                _aniCtrl.StopParticleSystem("eff_sleep");
                _aniCtrl.PlayParticleSystem("eff_sleepBubble");
                _aniCtrl.SetAnimatorTrigger("isAwaken");
                break;

            case BehaviorState.IN_FRONT_OF_PLAYER:
                // When the pet leaves for SLASHED or BEING_CARESS, isCalled and IsInFrontOfPlayer
                // are kept, because both states return to IN_FRONT_OF_PLAYER.
                if (!isSlashed)
                {
                    if (!isCaressing)
                    {
                        isCalled = false;
                        currentPet.IsInFrontOfPlayer = false;
                    }
                }
                break;

            case BehaviorState.BEING_CARESS:
                // Fades the head look-at weight to zero over LOOK_AWAY_TURN_TIME. The tween is
                // kept so entering LOOKING_AT_PLAYER can kill it.
                _lookAwayTweener = DOTween.To(x =>
                {
                    _aniCtrl.lookAtWeight = x;
                }, _aniCtrl.lookAtWeight, 0, LOOK_AWAY_TURN_TIME);
                setCaressingLookAtRatio(Vector3.zero);
                _aniCtrl.SetAnimatorConditionBool("dontLookAround", false);
                break;

            case BehaviorState.BATHING:
                // Bursts and clears the bubbles, clears the bath animator bools, stops the looping
                // bubble sound and releases the bath facility.
                BubbleParticleHandler bubbleHandler = GetComponentInChildren<BubbleParticleHandler>();
                bubbleHandler.boooommmmmmmm();//噴灑泡泡
                bubbleHandler.resetAllBubble();//清除泡泡容器
                _aniCtrl.SetAnimatorConditionBool("isBathing", false);
                _aniCtrl.SetAnimatorConditionBool("dontLookAround", false);
                McAppController.instance.SEManager.StopSE("bubble");
                if (targetFacility != null)
                {
                    targetFacility.OnReset(this);
                    targetFacility = null;
                }
                break;
            case BehaviorState.FISHING_IDLE:
                if (targetFacility != null)
                {
                    // The pet returns to the facility's target point plus its per-model offset
                    // before the facility is released.
                    var posOffset = StaticDataManager.Instance.getPetModelTexture(currentPet.PID).facilityOffsetByID(targetFacility.template.Id);
                    transform.position = targetFacility.GetTargetPosition(currentPet.UID).TransformPoint(posOffset);
                    targetFacility.OnReset(this);
                    targetFacility = null;
                }
                break;
            case BehaviorState.CATCHING_FOOD:
                _lookAwayTweener = DOTween.To(x =>
                {
                    _aniCtrl.lookAtWeight = x;
                }, _aniCtrl.lookAtWeight, 0, LOOK_AWAY_TURN_TIME);
                // The flags are cleared through the fields, since the setters would refuse once
                // the state is no longer CATCHING_FOOD. The item reference is dropped so a new
                // throw can start.
                isCatchedFood = false;
                isCatchingFood = false;
                isFoodDropped = false;
                _aniCtrl.SetAnimatorConditionBool("isMoving", false);
                _itemTransform = null;
                break;
            case BehaviorState.HAPPY_DANCING:
                _aniCtrl.SetAnimatorTrigger("isHappyDanceStop");
                break;
            case BehaviorState.SLASHED:
                currentPet.PerformAction(McPetDef.McPetAction.Slap);
                break;

            case BehaviorState.EVOLUTION:
                break;

            case BehaviorState.WAIT_FOR_ANIMATION_FINISH:
                break;

				case BehaviorState.PLAYING_FOOTBALL:
					showFootball(false);
					_aniCtrl.SetAnimatorConditionBool("isFootball", false);
				break;
            case BehaviorState.IN_FRONT_OF_FACILITY:
                // The bath keeps its placement. Other facilities drop the pet onto y = 0, so (2,
                // 0.5, 3) becomes (2, 0, 3), keep only the yaw of its rotation, and destroy the
                // mouth item.
                if (targetFacility is BathHandler)
                    break;
                transform.position = Vector3.Scale(transform.position, new Vector3(1.0f, 0.0f, 1.0f));
                transform.rotation = Quaternion.Euler(Vector3.Scale(transform.rotation.eulerAngles, Vector3.up));
                if (facilityItemInstance)
                {
                    GameObject.Destroy(facilityItemInstance);
                    facilityItemInstance = null;
                }
                break;
            case BehaviorState.INJECT_VACCINE:
                // Unity's bool check skips the Destroy call when the object is absent or already
                // destroyed. The field is cleared either way.
                if (vaccine)
                {
                    GameObject.Destroy(vaccine);
                }
                vaccine = null;
                break;
        }
    }

    /// <summary>
    /// Starts what the new state needs. Every path through the switch, including the early break
    /// for an occupied facility, ends by zeroing timePassed.
    /// </summary>
    public void enterState(BehaviorState state)
    {
        switch (state)
        {
            case BehaviorState.IDLE_STAND:
                nextChangeTime = UnityEngine.Random.Range(IDLE_MIN_TIME, IDLE_MAX_TIME);
                _aniCtrl.SetAnimatorConditionBool("isMoving", false);
                break;

            case BehaviorState.IDLE_MOVING:
                {
                    // Picks a random step of 0.3 to 3 units in a random direction, then snaps the
                    // target to a nearby free grid cell if its own cell differs. Example: dirRad =
                    // pi/2 and deltaDist = 2 give position + (2, 0, 0).
                    float deltaDist = UnityEngine.Random.Range(MOVE_MIN_DISTANCE, MOVE_MAX_DISTANCE);
                    float dirRad = UnityEngine.Random.Range(0, 2 * Mathf.PI);
                    Vector3 target = transform.position + new Vector3(deltaDist * Mathf.Sin(dirRad), 0.0f, deltaDist * Mathf.Cos(dirRad));
                    var farm = GameWorld.Instance.farm;
                    var blockSize = VectorMapper.ToXZ(farm.BlockSize, 0.0f);
                    var coord = Builder.FarmPathFinder.Pos2Coord(target, blockSize, farm.transform);
                    var freeCoord = Builder.FarmPathFinder.FindClosestCoord(farm, coord);
                    if (coord != freeCoord)
                    {
                        target = Builder.FarmPathFinder.Coord2Pos(freeCoord, blockSize, farm.transform);
                    }
                    MoveToPosition(target);
                }
                break;

            case BehaviorState.IDLE_TURN_AROUND:
                {
                    var gw = GameWorld.Instance;
                    // A selected pet that leaves close-up or milk feeding through a turn-around
                    // puts the game back into farm mode.
                    if (currentPet.IsSelected)
                    {
                        if (gw.CurGameMode == GameWorld.GameMode.kGameModeCloseUp || gw.CurGameMode == GameWorld.GameMode.kGameModeFeedMilk)
                        {
                            gw.CurGameMode = GameWorld.GameMode.kGameModeFarm;
                        }
                    }
                    float turnRad = UnityEngine.Random.Range(0, 2 * Mathf.PI);
                    // A point one unit away on a random bearing at the pet's own height, so
                    // DOLookAt only changes the yaw.
                    Vector3 target = new Vector3(transform.position.x + Mathf.Sin(turnRad), transform.position.y, transform.position.z + Mathf.Cos(turnRad));

                    transform.DOLookAt(target, TURN_AROUND_TIME).OnComplete(()=> 
                    {
                        finishMoving = true;
                    });
                }
                break;

            case BehaviorState.IDLE_CIRCULAR_MOTION:
                {
                    float r = UnityEngine.Random.Range(CIRCULAR_MIN_RADIUS, CIRCULAR_MAX_RADIUS);
                    float dir = UnityEngine.Random.Range(0, 2 * Mathf.PI);
                    // The center lies r away along dir, so the pet starts at angle dir - pi on the
                    // circle. The first rotation's yaw, dir in degrees + 270, is the tangent yaw
                    // move would give at that angle, so the walk starts without a jump.
                    Vector3 center = new Vector3(transform.position.x + r * Mathf.Sin(dir), transform.position.y, transform.position.z + r * Mathf.Cos(dir));

                    Quaternion target = Quaternion.Euler(0.0f, dir / Mathf.PI * 180.0f + 180.0f + 90.0f, 0.0f);
                    DOTweenCircularMove control = new DOTweenCircularMove(center, r, transform, GetComponent<Rigidbody>());
                    transform.DORotate(target.eulerAngles, TURN_AROUND_TIME).OnComplete(() =>
                    {
                        _aniCtrl.SetAnimatorConditionBool("isMoving", true);
                        DOTween.To(x =>
                        {
                            control.angle = x;
                            // The tween sweeps from dir - pi to dir + 3pi, which is 4pi radians or
                            // two full laps, eased in and out, over r * pi / moveSpeed seconds.
                            // Example: r = 2 and speed 2.6 give about 2.42 seconds.
                            control.move();
                        }, dir - Mathf.PI, dir + 3 * Mathf.PI, r * Mathf.PI / moveSpeed).SetEase(Ease.InOutSine).OnComplete(()=> 
                        {
                            finishMoving = true;
                        });
                    });

                    break;
                }
            case BehaviorState.IDLE_SLOW_MOVING:
                {
                    float turnRad = UnityEngine.Random.Range(0, 2 * Mathf.PI);
                    // Only a random heading is chosen. displayUpdate moves the pet along it and
                    // keeps it inside the roaming disc.
                    _nextDecidedDir = new Vector3(Mathf.Sin(turnRad), 0.0f, Mathf.Cos(turnRad));

                    break;
                }
            case BehaviorState.LOOKING_AT_PLAYER:
                {
                    // Starting the smoothed focus at the item avoids the head sweeping over from
                    // an old target. Kill(false) stops a pending look-away fade without completing
                    // it.
                    _focusingPos = _itemLookingAtPos;

                    if (_lookAwayTweener != null) _lookAwayTweener.Kill(false);
                }
                break;
            case BehaviorState.COMING:
                {
                    // The move goal is the pet's current position, so the queued path ends where
                    // it stands and displayUpdate soon raises finishComing. It also switches farm
                    // mode to close-up.
                    Vector3 target = transform.position;
                    MoveToPosition(target);
                    if (GameWorld.Instance.CurGameMode == GameWorld.GameMode.kGameModeFarm)
                    {
                        GameWorld.Instance.CurGameMode = GameWorld.GameMode.kGameModeCloseUp;
                    }
                    break;
                }
            case BehaviorState.LEAVING:
                break;
            case BehaviorState.IN_FRONT_OF_PLAYER:
                {
                    Transform tfLocator = GameWorld.Instance.cameraLocator;
                    // Faces a point half a unit to the left of the camera locator, at the pet's
                    // own height, so only the yaw turns.
                    Vector3 target = tfLocator.position + tfLocator.right * (-0.5f);
                    target.y = transform.position.y;
                    transform.DOLookAt(target, 0.3f);
                    _aniCtrl.SetAnimatorConditionBool("isMoving", false);
                    break;
                }
            case BehaviorState.BEING_CARESS:
                // Resets the sound flag, stops look-around, and seeds the focus point from the
                // current caress position.
                _isPlayedExcitingSE = false;
                _aniCtrl.SetAnimatorConditionBool("dontLookAround", true);
                _updateCaressRatio();
                break;

            case BehaviorState.FISHING_IDLE:
                if (GameWorld.Instance.CurGameMode != GameWorld.GameMode.kGameModeFishing)
                {
                    GameWorld.Instance.CurGameMode = GameWorld.GameMode.kGameModeFishing;
                }
                // The cast requires targetFacility to be a FishHandler here. The pet is snapped to
                // its fishing locator and the pending exercise registration is cleared.
                var fishTarget = (targetFacility as FishHandler).fishingLocator;
                transform.position = fishTarget.position;
                transform.rotation = fishTarget.rotation;
                _aniCtrl.SetAnimatorConditionBool("isMoving", false);
                currentPet.ExerciseId = -1;
                currentPet.ExerciseInstanceId = -1;
                break;

            case BehaviorState.BATHING:
                // Requires targetFacility to be set. The pet is put on its target point, and bath
                // visuals, events and sound start only when a bubble handler child exists.
                GameWorld.Instance.CurGameMode = GameWorld.GameMode.kGameModeBath;
                Transform targetPos = targetFacility.GetTargetPosition(currentPet.UID);
                transform.position = targetPos.position;
                transform.rotation = targetPos.rotation;
                _aniCtrl.SetAnimatorConditionBool("isMoving", false);
                BubbleParticleHandler bubbleHandler = GetComponentInChildren<BubbleParticleHandler>();
                if (bubbleHandler != null)
                {
                    bubbleHandler.resetAllBubble();
                    _aniCtrl.SetAnimatorConditionBool("isBathing", true);
                    NotificationHelper.Instance.notice("Event/EnableBathEvent");
                    McAppController.instance.SEManager.LoopSE("bubble");
                    _isPlayedExcitingSE = false;
                    _aniCtrl.SetAnimatorConditionBool("dontLookAround", true);
                }
                currentPet.ExerciseId = -1;
                currentPet.ExerciseInstanceId = -1;
                break;
            case BehaviorState.CATCHING_FOOD:
                break;
            case BehaviorState.HAPPY_DANCING:
                _aniCtrl.SetAnimatorTrigger("isHappyDanceStart");
                break;
            case BehaviorState.SLASHED:
                // The head is aimed 5 units ahead at full weight, swung over 0.25 s to 5 units to
                // the side (right when slashDirection.x < 0, else left), then faded to zero over
                // 0.5 s. Clearing isSlashed at the end lets Update go back to IN_FRONT_OF_PLAYER.
                _aniCtrl.SetAnimatorTrigger("isSlapping");

				UiParticleMgr.instance.ShowParticle("Particle/eff_hit_4x4", slashedCoord, null, (ps) => {
					// The particle destroys itself after its own duration.
					Destroy(ps.gameObject, ps.duration);
				});

				_aniCtrl.lookAtWeight = 1.0f;
				_aniCtrl.lookAtPosition = transform.position + transform.forward * 5;
				DOTween.Sequence()
				.Append(DOTween.To(() => _aniCtrl.lookAtPosition, x => _aniCtrl.lookAtPosition = x, transform.position + transform.right * ((slashDirection.x < 0)? 1 : -1) * 5, 0.25f))
				.Append(DOTween.To(() => _aniCtrl.lookAtWeight, x => _aniCtrl.lookAtWeight = x, 0, 0.5f))
				.OnComplete(()=>
                {
                    isSlashed = false;
                });

                break;

            case BehaviorState.EVOLUTION:
                LoadPrefab();
                break;

            case BehaviorState.WAIT_FOR_ANIMATION_FINISH:
                break;

			case BehaviorState.PLAYING_FOOTBALL:
				nextChangeTime = IN_FRONT_OF_FACILITY_TIME;
				_aniCtrl.SetAnimatorConditionBool("isFootball", true);
				break;
            case BehaviorState.READING:
                nextChangeTime = 3.0f;
                _aniCtrl.SetAnimatorTrigger("isReading");
                break;
            case BehaviorState.CATCHED_FOOD:
                nextChangeTime = 1.32f;
                break;
            case BehaviorState.SLEEP:
                _aniCtrl.SetAnimatorConditionBool("isSleeping", true);
                _aniCtrl.PlayEmotionEffect(McDef.McPetEmotion.SLEEPY);
                break;
            case BehaviorState.GOING_TO_FACILITY:
                {
                    isCancelGoingFacility = false;
                    _aniCtrl.SetAnimatorConditionBool("isMoving", true);
                    // A facility not allowed for the pet's growth stage shows a confirm alert
                    // built from localized text and raises isNoRoute instead of planning a path.
                    if (targetFacility != null && !targetFacility.IsAllowed(currentPet.growthState))
                    {
                        var fInfo = StaticDataManager.Instance.getFacilityData(currentPet.ExerciseId);

                        var growthState = McPetDef.GROWTHSTATE[3];
                        string facilityName = LanguageMgr.getText("common/item/" + fInfo.ID);
                        HUDController.createHUD(string.Empty, string.Format(LanguageMgr.getText("common/alert/107"), growthState, facilityName), HUD.HUDType.kConfirm, null).push(true);
                        isNoRoute = true;
                    }
                    else
                    {
                        _nextDecidedPath.Clear();
                        var farm = GameWorld.Instance.farm;
                        Vector3[] path = null;
                        // The path search runs only when the trip is not immediate. Otherwise path
                        // stays null and the teleport branch below is taken.
                        if (!goToFacilityImmediately)
                        {
                            path = Builder.FarmPathFinder.FindPath(
                                farm,
                                transform.position, facilityPos1, facilityPos2);
                        }
                        if (path != null)        // it is possible to move the target position
                        {
                            _nextDecidedPath.Clear();
                            var p0 = transform.position;
                            foreach (var p in path)
                            {
                                _nextDecidedPath.Enqueue(p);
                                Debug.DrawLine(p0, p, Color.green, 5.0f);
                                p0 = p;
                            }
                            // The last waypoint is remembered as the spot beside the facility.
                            // Unless the facility keeps pets beside it, the final target becomes
                            // the facility's target point flattened to y = 0, so (4, 1.2, 6)
                            // becomes (4, 0, 6).
                            facilityTargetBesides = p0;
                            if (targetFacility && !targetFacility.StayOnBesideWhenUse)
                            {
                                var decidedPos = targetFacility.GetTargetPosition(currentPet.UID);
                                p0 = Vector3.Scale(decidedPos.position, new Vector3(1, 0, 1));  // ignore target height
                            }
                            _nextDecidedPath.Enqueue(p0);
                            Debug.LogFormat("[Donku Moving] Path Enqueued: {0}", _nextDecidedPath.Count);
                        }
                        else if (goToFacilityImmediately || forceGoToFacility)       // Still no path found but we treat it no blocking, we just put the pet into the target position
                        {
                            Debug.LogWarningFormat("[Donku Moving] Path finder reports no route from {0} to area [{1}, {2}]. Will teleport donku to destination.", transform.position, facilityPos1, facilityPos2);
                            if (targetFacility)
                            {
                                var posOffset = StaticDataManager.Instance.getPetModelTexture(currentPet.PID).facilityOffsetByID(targetFacility.template.Id);
                                transform.position = targetFacility.GetTargetPosition(currentPet.UID).TransformPoint(posOffset);
                            }
                            goToFacilityImmediately = false;
                            finishMoving = true;
                        }
                        else
                        {
                            // Any other failure posts a blocked-way event and raises isNoRoute.
                            NotificationHelper.Instance.notice("Event/BlockWayEvent");
                            isNoRoute = true;
                        }
                    }
                    break;
                }
            case BehaviorState.IN_FRONT_OF_FACILITY:
                {
                    
                    if (targetFacility)
                    {
                        // If SetUsing refuses, isNoRoute is raised and the break leaves the whole
                        // switch, so OnUse below is skipped. Update then restores the pet's
                        // position on the next frame.
                        if (!targetFacility.SetUsing(currentPet.growthState, true))
                        {
                            isNoRoute = true;
                            break;       // Do nothing if another pet is using this facility
                        }
                        var decidedPos = targetFacility.GetTargetPosition(currentPet.UID);
                        var posOffset = StaticDataManager.Instance.getPetModelTexture(currentPet.PID).facilityOffsetByID(targetFacility.template.Id);
                        // The pet is moved only when the facility gives a dedicated target
                        // transform, not its own root.
                        if (decidedPos != targetFacility.transform)
                        {
                            transform.rotation = decidedPos.rotation;
                            transform.position = decidedPos.TransformPoint(posOffset);
                        }
                        var target = targetFacility.template as FarmFacilityTempate;
                        if (target && target.mouthItemTemplate)
                        {
                            // The mouth item goes under the child named by the template's
                            // BindTarget, found by a deep search. leaveState destroys it.
                            var mount = Helper.DeepFindChild(transform, target.BindTarget);
                            if (mount)
                            {
                                facilityItemInstance = GameObject.Instantiate(target.mouthItemTemplate);
                                facilityItemInstance.transform.SetParent(mount, false);
                            }
                            else
                            {
                                Debug.LogErrorFormat("Child {0} not found", target.BindTarget);
                            }
                        }
                        else
                        {
                            Debug.LogWarning("Mouth item not defind.");
                        }
                    }
                    _aniCtrl.SetAnimatorConditionBool("isMoving", false);
                    targetFacility.OnUse(this);
                    break;
                }
            case BehaviorState.INJECT_VACCINE:
                // Plays the first-aid animation and asks the game world to show the vaccine, when
                // a world exists. Update leaves after 4 seconds.
                _aniCtrl.SetAnimatorTrigger("isFirstAid");
                if (GameWorld.Instance != null)
                {
                    GameWorld.Instance.ShowInjectVaccine();
                }
                break;
        }
        timePassed = 0;
    }

    /// <summary>
    /// Forwards to the bubble handler and does nothing when the pet has no bubble handler child.
    /// </summary>
    public void addBubble(GameObject obj, float distance)
    {
        BubbleParticleHandler bubbleHandler = GetComponentInChildren<BubbleParticleHandler>();
        if (bubbleHandler == null)
            return;

        bubbleHandler.addBubble(obj, distance);
    }


    //釋出泡泡
    public void resetBath()
    {
        // The same bubble burst and clearing as leaving BATHING, plus cleanBubble, without
        // changing state or releasing the facility.
        BubbleParticleHandler bubbleHandler = GetComponentInChildren<BubbleParticleHandler>();
        bubbleHandler.boooommmmmmmm();//噴灑泡泡
        bubbleHandler.resetAllBubble();//清除泡泡容器
        bubbleHandler.cleanBubble();
        _aniCtrl.SetAnimatorConditionBool("isBathing", false);
    }

    /// <summary>
    /// The LOOKING_AT_PLAYER display aims at this point and only turns the body when it is more
    /// than 90 degrees away.
    /// </summary>
    public void setItemLookingAtPosition(Vector3 pos)
    {
        _itemLookingAtPos = pos;
    }

    /// <summary>
    /// Predicts where the thrown item falls to mouth height, taking the later root of a t^2 + v0 t
    /// + h = 0, with a = g/2, v0 = -vy and h = eatHeight - y. Example with Unity's default gravity
    /// 9.81, y = 0.5 and vy = 5: h = 0.68, discriminant = 25 - 4 * 4.905 * 0.68 = 11.66, t = (5 +
    /// 3.41) / 9.81 = 0.86 s. With vy = 3 the discriminant is negative, so the item never reaches
    /// eatHeight and is marked not needed. Success does not set isCatchingFood. Update also needs
    /// that flag.
    /// </summary>
    public bool throwFood(Transform item, Vector3 itemVelocity, Vector3 itemPos)
    {
        if (_state == BehaviorState.CATCHING_FOOD)
            return false;

        _itemTransform = item;
        _itemflyDir = new Vector3(itemVelocity.x, 0.0f, itemVelocity.z);
        float h = eatHeight - itemPos.y;
        float v0 = -itemVelocity.y;
        float a = -Physics.gravity.y / 2.0f;
        float deltaSqr = Mathf.Pow(v0, 2) - 4 * a * h;
        if (deltaSqr < 0)
        {
            isCatchingFood = false;
            _itemTransform.gameObject.GetComponent<ItemCollisionHandler>().setState(ItemCollisionHandler.ItemState.NONEED);
            _itemTransform = null;
            return false;
        }
        _itemLandTime = (-v0 + Mathf.Sqrt(deltaSqr)) / 2.0f / a;
        _itemLandPos = new Vector3(itemPos.x + _itemLandTime * itemVelocity.x, eatHeight, itemPos.z + _itemLandTime * itemVelocity.z);
        _proposeEatPos = _itemLandPos + _itemflyDir.normalized * mouthFrontOffset;
        McAppController.instance.SEManager.PlaySE("food_thrown", false);
        return true;
    }

    /// <summary>
    /// Stored raw. _updateCaressRatio maps it to a head target height while caressing.
    /// </summary>
    public void setCaressingLookAtRatio(Vector3 ratio)
    {
        _caressingLookAtPos = ratio;
    }


    /// <summary>
    /// Pet evolution event: shows an exclamation effect, then after 1.5 seconds loads the evolution
    /// scene with both pet IDs and the scene to return to.
    /// </summary>
    public void Evolution(int currentPetID, int nextPetID)
    {
        _aniCtrl.OneTimePlayParticleSystem("eff_exclamationmark");
        DOVirtual.DelayedCall(1.5f, () =>
        {
            SceneManager.Instance.replaceScene("Evolution",
                Utils.dictionaryWithKeyValues("currentpet", currentPetID.ToString(),
                "evolutedpet", nextPetID.ToString(), "nextscene", "MainGameScene"));
        });
    }

    public float EatHeight { get { return eatHeight; } set { eatHeight = value; } }
    public float MouthFrontOffset { get { return mouthFrontOffset; } set { mouthFrontOffset = value; } }
    
    private void LoadPrefab()
    {
        // Pausing then resuming leaves Update running and repeats resume's hygiene and emotion
        // refresh.
        pause();
        resume();
    }

    /// <summary>
    /// Runs after the transition, so it acts on the state just chosen. lastTimePassed is timePassed
    /// before this frame's increment, or the value before a reset.
    /// </summary>
    public void displayUpdate(float lastTimePassed)
    {
        switch (_state)
        {
            case BehaviorState.IDLE_STAND:
                _graduallyDisableLookAtWeight();
                break;
            case BehaviorState.IDLE_MOVING:
            case BehaviorState.COMING:
            case BehaviorState.GOING_TO_FACILITY:
                // An empty queue means arrival: COMING raises finishComing, and the other two
                // raise finishMoving.
                if (_nextDecidedPath.Count < 1)
                {
                    switch (_state)
                    {
                        case BehaviorState.COMING:
                            finishComing = true;
                            break;
                        case BehaviorState.IDLE_MOVING:
                        case BehaviorState.GOING_TO_FACILITY:
                            finishMoving = true;
                            break;
                    }
                }
                else
                {
                    // Drops every waypoint already within 0.1 units, so several reached points are
                    // skipped in one frame.
                    do
                    {
                        Vector3 targetPos2 = _nextDecidedPath.Peek();
                        if ((targetPos2 - transform.position).magnitude > 0.1f)
                        {
                            break;
                        }
                        _nextDecidedPath.Dequeue();
                    } while (_nextDecidedPath.Count > 0);

                    if (_nextDecidedPath.Count < 1)
                    {
                        switch (_state)
                        {
                            case BehaviorState.COMING:
                                finishComing = true;
                                break;
                            case BehaviorState.IDLE_MOVING:
                            case BehaviorState.GOING_TO_FACILITY:
                                finishMoving = true;
                                break;
                        }
                    }
                    else
                    {
                        Vector3 targetPos = _nextDecidedPath.Peek();
                        _nextDecidedDir = (targetPos - transform.position).normalized;
                        Quaternion startRot = transform.rotation;
                        Quaternion targetRot;
                        if (_nextDecidedPath.Count > 0 || !targetFacility)
                        {
                            targetRot = Quaternion.LookRotation(new Vector3(_nextDecidedDir.x, 0.0f, _nextDecidedDir.z));
                        }
                        else
                        {
                            targetRot = targetFacility.transform.rotation;
                        }
                        var angle = Quaternion.Angle(startRot, targetRot);
                        // The lerp fraction is 360 deg/s * dt divided by the remaining angle,
                        // capped at 0.5. At 60 fps with 90 degrees left that is about 0.067, a
                        // 6-degree turn. With zero angle the division gives infinity and the cap
                        // keeps the fraction at 0.5.
                        var slerp = Mathf.Min(0.5f, LOOK_PLAYER_TURN_MAX_SPEED * Time.deltaTime / angle);
                        transform.rotation = Quaternion.Lerp(startRot, targetRot, slerp);
                        Vector3 displacement = _nextDecidedDir * moveSpeed * Time.deltaTime;
                        // The step is projected onto the facing, so the pet only advances as far
                        // as it faces its target. At 90 degrees off it does not move forward at
                        // all.
                        displacement = Vector3.Project(displacement, transform.rotation * Vector3.forward);
                        displacement.y = 0.0f;
                        Debug.DrawRay(transform.position, displacement.normalized, Color.cyan);
                        Debug.DrawLine(transform.position, targetPos, Color.yellow);
                        transform.position += displacement;
                    }
                }
                break;
            case BehaviorState.IDLE_TURN_AROUND:
                break;
            case BehaviorState.IDLE_CIRCULAR_MOTION:
                break;
            case BehaviorState.IDLE_SLOW_MOVING:
                // centripetal force
                Vector3 centerForce = new Vector3(transform.position.x - MOVABLE_CENTER.x,
                                                  0.0f,
                                                  transform.position.z - MOVABLE_CENTER.z);
                // Past MOVABLE_RADIUS from MOVABLE_CENTER on the XZ plane, and when the angle test
                // passes, the heading is reflected against the outward offset and renormalized.
                if (centerForce.magnitude > MOVABLE_RADIUS && Vector2.Angle((Vector2)centerForce, (Vector2)_nextDecidedDir) < 90.0f)
                {
                    _nextDecidedDir = Vector3.Reflect(_nextDecidedDir, centerForce).normalized;
                }
                // End centripetal force
                Quaternion startRot2 = transform.rotation;
                Quaternion targetRot2 = Quaternion.LookRotation(new Vector3(_nextDecidedDir.x, 0.0f, _nextDecidedDir.z));
                var angle2 = Quaternion.Angle(startRot2, targetRot2);
                // The turn fraction is capped at 0.03 per frame, slower than path following, and
                // the pet moves at the fixed upset slow speed.
                var slerp2 = Mathf.Min(0.03f, LOOK_PLAYER_TURN_MAX_SPEED * Time.deltaTime / angle2);
                transform.rotation = Quaternion.Lerp(startRot2, targetRot2, slerp2);
                Vector3 displacement2 = _nextDecidedDir * UPSET_SLOW_MOVE_SPEED * Time.deltaTime;
                displacement2 = Vector3.Project(displacement2, transform.rotation * Vector3.forward);
                displacement2.y = 0.0f;
                transform.position = transform.position + displacement2;
                break;
            case BehaviorState.LOOKING_AT_PLAYER:
                {
                    Quaternion startRot3 = transform.rotation;
                    Quaternion targetRot3 = Quaternion.LookRotation(_itemLookingAtPos - transform.position);
                    var angle3 = Quaternion.Angle(startRot3, targetRot3);
                    var slerp3 = Mathf.Min(0.025f, LOOK_PLAYER_TURN_MAX_SPEED * Time.deltaTime / angle3);
                    // The body turns only when the target is more than 90 degrees off. Smaller
                    // offsets are left to the head look-at.
                    if (angle3 > 90.0f)
                    {
                        transform.rotation = Quaternion.Lerp(startRot3, targetRot3, slerp3);
                    }

                    _graduallyEnableLookAtWeight(_itemLookingAtPos);
                }
                break;
            case BehaviorState.LEAVING:
                break;
            case BehaviorState.IN_FRONT_OF_PLAYER:
                break;
            case BehaviorState.BEING_CARESS:
                _updateCaressRatio();
                _graduallyEnableLookAtWeight();
                if (_isPlayedExcitingSE == false && timePassed > PLAY_EXCITING_SE_TIME)
                {
                    _isPlayedExcitingSE = true;
                }
                // Fires when the caress starts (timePassed was reset this frame), then once each
                // time timePassed passes a whole second.
                if (timePassed < lastTimePassed || Mathf.FloorToInt(lastTimePassed) != Mathf.FloorToInt(timePassed))
                {
                    currentPet.PerformAction(McPetDef.McPetAction.Pet);
                    Donku.Quest.Controller.QuestManager.Instance.checkQuestCondition(10, currentPet.UID, 909);
                }
                break;

            case BehaviorState.BATHING:
                if (_isPlayedExcitingSE == false && timePassed > PLAY_EXCITING_SE_TIME)
                {
                    _isPlayedExcitingSE = true;
                }
                break;
            case BehaviorState.CATCHING_FOOD:
                // For the first 0.27 s the pet only turns toward the flying item, at up to 0.1 of
                // the remaining angle per frame.
                if (timePassed < EAT_LOOK_AT_ITEM_TIME)
                {
                    if (_itemTransform != null)
                    {
                        // Turn to face food
                        Quaternion startRot3 = transform.rotation;
                        var v = _itemTransform.position - transform.position;
                        Quaternion targetRot3 = Quaternion.LookRotation(new Vector3(v.x, 0f, v.z));
                        var angle3 = Quaternion.Angle(startRot3, targetRot3);
                        var slerp3 = Mathf.Min(0.1f, 36000f * Time.deltaTime / angle3);
                        transform.rotation = Quaternion.Lerp(startRot3, targetRot3, slerp3);

                        _graduallyEnableLookAtWeight(_itemTransform.position);
                    }
                }
                else
                {
                    Quaternion startRot3 = transform.rotation;
                    var v = _proposeEatPos - transform.position;
                    Vector3 diff = new Vector3(v.x, 0f, v.z);
                    // Near the eat position the pet turns to face against the flight direction so
                    // the food comes at its mouth, and slides straight there.
                    if (diff.magnitude < START_EAT_FACE_TO_ITEM_DISTANCE)  // turn to face to eat position
                    {
                        Quaternion targetRot3 = Quaternion.LookRotation(-_itemflyDir);
                        var angle3 = Quaternion.Angle(startRot3, targetRot3);
                        var slerp3 = Mathf.Min(LOOK_PLAYER_AIMING_RATIO, 36000f * Time.deltaTime / angle3);
                        transform.rotation = Quaternion.Lerp(startRot3, targetRot3, slerp3);
                        Vector3 displacement = _proposeEatPos - transform.position;
                        // The step is 0.46 * 9 * dt of the remaining offset, ramped from 0 to full
                        // over 0.15 s. Example: at 60 fps and full ramp, a 1-unit gap closes by
                        // about 0.069 units a frame, an exponential approach.
                        Vector3 delta = displacement * 0.46f * Mathf.Min(1f, (timePassed - EAT_LOOK_AT_ITEM_TIME) / 0.15f) * CHASE_FOOD_MOVE_SPEED * Time.deltaTime;
                        delta.y = 0.0f;
                        transform.position = transform.position + delta;

                        if (_itemTransform != null)
                        {
                            _graduallyEnableLookAtWeight(_itemTransform.position + new Vector3(0f, 0.6f, 0f));
                        }
                    }
                    else
                    {
                        // Farther away the pet faces the eat position, turning by at most 0.8 of
                        // the remaining angle, moves only along its facing, and lets the head
                        // look-at fade.
                        Quaternion targetRot3 = Quaternion.LookRotation(diff);
                        var angle3 = Quaternion.Angle(startRot3, targetRot3);
                        var slerp3 = Mathf.Min(START_EAT_FACE_TO_ITEM_DISTANCE, 36000f * Time.deltaTime / angle3);
                        transform.rotation = Quaternion.Lerp(startRot3, targetRot3, slerp3);
                        Vector3 displacement = _proposeEatPos - transform.position;
                        Vector3 delta = displacement * 0.46f * Mathf.Min(1f, (timePassed - EAT_LOOK_AT_ITEM_TIME) / 0.15f) * CHASE_FOOD_MOVE_SPEED * Time.deltaTime;
                        delta = Vector3.Project(delta, transform.rotation * Vector3.forward);
                        delta.y = 0.0f;
                        transform.position = transform.position + delta;

                        _graduallyDisableLookAtWeight();
                    }
                }
                break;
            case BehaviorState.HAPPY_DANCING:
                break;
            case BehaviorState.SLASHED:
                break;
            case BehaviorState.EVOLUTION:
                break;
            case BehaviorState.WAIT_FOR_ANIMATION_FINISH:
                break;

            case BehaviorState.PLAYING_FOOTBALL:
				break;
            case BehaviorState.IN_FRONT_OF_FACILITY:
			    break;
        }
    }


    private void _graduallyDisableLookAtWeight()
    {
        // Decays the weight by 5% per frame, so after 60 frames about 0.046 of it is left. The
        // rate depends on frame rate.
        _aniCtrl.lookAtWeight = _aniCtrl.lookAtWeight * 0.95f;
    }
    private void _graduallyEnableLookAtWeight()
    {
        // The weight moves toward 1 as w = 0.05 + 0.95 w, giving 0.05, 0.0975 and so on from zero.
        // The focus point is used as it stands.
        _aniCtrl.lookAtWeight = LOOK_PLAYER_AIMING_RATIO + _aniCtrl.lookAtWeight * 0.95f;
        _aniCtrl.lookAtPosition = _focusingPos;
    }
    private void _graduallyEnableLookAtWeight(Vector3 targetPos)
    {
        // The focus eases toward the target by the same 0.05/0.95 blend. growingFocusingPos is
        // used only for the debug line.
        _focusingPos = targetPos * LOOK_PLAYER_AIMING_RATIO + _focusingPos * 0.95f;
        Vector3 growingFocusingPos = targetPos + targetPos * LOOK_PLAYER_AIMING_RATIO;
        _aniCtrl.lookAtWeight = LOOK_PLAYER_AIMING_RATIO + _aniCtrl.lookAtWeight * 0.95f;
        _aniCtrl.lookAtPosition = _focusingPos;
        Debug.DrawLine(growingFocusingPos, targetPos, Color.cyan);
        Debug.DrawRay(_focusingPos, Vector3.up, Color.yellow);
        Debug.DrawRay(targetPos, Vector3.up, Color.yellow);
    }
    private void _updateCaressRatio()
    {
        // x and z are copied. The height is eatHeight - 0.7 + 0.2 * y, so with eatHeight 1.18 a
        // ratio y of 0 gives 0.48 and a y of 1 gives 0.68.
        Vector3 pos = new Vector3(_caressingLookAtPos.x, eatHeight - 0.7f + 0.2f * _caressingLookAtPos.y, _caressingLookAtPos.z);
        _focusingPos = pos;
    }

    /// <summary>
    /// Outside the roaming disc it always returns MOVE. Otherwise table entries are filtered by
    /// mood: 1 requires the mood, -1 forbids it, and other values ignore it. getRandomAction then
    /// picks one, and 0 (MOVE) is returned when it yields nothing. Example: a happy, calm pet drops
    /// entries with IsHappy -1 or IsUpset 1.
    /// </summary>
    public int decideIdleActionAbstract()
    {
        // Out of roaming area, go back
        if (Vector3.Distance(transform.position, MOVABLE_CENTER) > MOVABLE_RADIUS)
        {
            return (int)DonkuCommonBehavior.IdleAction.MOVE;
        }
        List<PetIdleActionData> actions = StaticDataManager.Instance.PetIdleActionTable;
        List<PetIdleActionData> appliedActions = new List<PetIdleActionData>();
        foreach (PetIdleActionData action in actions)
        {
            if (!currentPet.IsHappy && action.IsHappy == 1)
            {
                continue;
            }
            else if (currentPet.IsHappy && action.IsHappy == -1)
            {
                continue;
            }
            else if (!currentPet.IsUpset && action.IsUpset == 1)
            {
                continue;
            }
            else if (currentPet.IsUpset && action.IsUpset == -1)
            {
                continue;
            }
            appliedActions.Add(action);
        }
        var action2 = PetIdleActionData.getRandomAction(appliedActions);
        if (action2 != null)
        {
            return action2.ActionID;
        }
        return 0;
    }
    /// <summary>
    /// 因開心而原地轉圈
    /// </summary>
    public void displayHappyTurnAround()
    {
        _aniCtrl.SetAnimatorTrigger("isHappyTurnAround");
    }
    /// <summary>
    /// 正在洗澡
    /// </summary>
    public void DisplayBathing()
    {
        _aniCtrl.SetAnimatorConditionBool("isBathing", true);
    }

    /// <summary>
    /// 洗澡完成
    /// </summary>
    public void displayBathEnough()
    {
        // Records the bath, plays the success animation, sound and effect, and reports one
        // facility ID to the achievement, quest and analytics calls.
        currentPet.PerformAction(McPetDef.McPetAction.Bath);
        _aniCtrl.SetAnimatorTrigger("isBathSuccess");
        McAppController.instance.SEManager.PlaySE("bath_complete", false);

        AchievementController.Instance.DoAcheivement((int)AchievementController.AchievementCatagory.kAchCatagoryFacility, 0, 67, 1f);
		Donku.Quest.Controller.QuestManager.Instance.checkQuestCondition((int)DonkuQuestCatagory.Shower, currentPet.UID, 67);
        AnalyticsManager.LogAC("PLAYER_USE_FACILITY",67.ToString());
        AnalyticsManager.Log("PLAYER_USE_FACILITY",67.ToString());
        _aniCtrl.OneTimePlayParticleSystem("eff_bath_finish");
    }

    /// <summary>
    /// 吃到食物
    /// </summary>
    public void displayCatchedFood()
    {
        McAppController.instance.SEManager.PlaySE("eat", false);
        _aniCtrl.OneTimePlayParticleSystem("eff_eat");
        _aniCtrl.SetAnimatorTrigger("startEatFront");
    }

    /// <summary>
    /// 食物被丟掉
    /// </summary>
    public void displayFoodDropped()
    {
        McAppController.instance.SEManager.PlaySE("food_drop", false);
    }

    /// <summary>
    /// 降低感官度
    /// </summary>
    public void setNormal(bool isNormal)
    {
        // Always clears the animator's isUpset bool. The eye offsets change only when isNormal is
        // true.
        _aniCtrl.SetAnimatorConditionBool("isUpset", false);
        if (isNormal)
        {
            eyenode.SetPixelOffset(0, 0);
            eyenode.SetPixelOffset(1, 0);
            eyenode.SetPixelOffset(2, 1);
        }
    }

    /// <summary>
    /// 提高感官度
    /// </summary>
    public void setUpset(bool isUpset)
    {
        // The animator bool follows the argument. The eye offsets change only on true.
        _aniCtrl.SetAnimatorConditionBool("isUpset", isUpset);
        if (isUpset)
        {
            eyenode.SetPixelOffset(0, 4);
            eyenode.SetPixelOffset(1, 4);
            eyenode.SetPixelOffset(2, 4);
        }
    }

    /// <summary>
    /// 開心某事
    /// </summary>
    public void setHappy(bool isHappy)
    {
        // Clears isUpset like setNormal. The eye offsets change only when isHappy is true.
        _aniCtrl.SetAnimatorConditionBool("isUpset", false);
        if (isHappy)
        {
            eyenode.SetPixelOffset(0, 3);
            eyenode.SetPixelOffset(1, 3);
            eyenode.SetPixelOffset(2, 1);
        }
    }
	/// <summary>
	/// 玩足球
	/// </summary>
	public void showFootball(bool v)
	{
		// true spawns a ball under the football mount. false destroys the mount's first child, so
		// a ball must exist before PLAYING_FOOTBALL is left.
		if (v)
		{
			var football = Instantiate<Transform>(Resources.Load<Transform>("Prefab/football"));
			football.SetParent(footballTrans, false);
			football.localPosition = Vector3.zero;
		}
		else
		{
			Destroy(footballTrans.GetChild(0).gameObject);
		}
	}

    /// <summary>
    /// Ignores events for other pets. IDLE_STAND sees isSleeping and sends the pet to the sleep
    /// facility.
    /// </summary>
    private void OnSleep(McPet pet)
    {
        if (pet != currentPet)
        {
            return;
        }

        isSleeping = true;
    }
    
    private void OnSleepAwake(McPet pet)
    {
        if (pet != currentPet)
        {
            return;
        }
        // Reactivates the pet's GameObject before clearing isSleeping, so Update can run and leave
        // SLEEP.
        this.gameObject.SetActive(true);
        isSleeping = false;
    }
    private void OnSick(McPet pet)
    {
        if (pet != currentPet)
        {
            return;
        }
        // isSick, together with isInjectVaccine, lets IN_FRONT_OF_PLAYER enter INJECT_VACCINE. The
        // upset face is shown at once.
        isSick = true;
        setUpset(true);
    }
    public void displayMove(bool v)
    {
        _aniCtrl.SetAnimatorConditionBool("isMoving", v);
    }
    public void displayDirty(bool v)
    {
        // While the component is disabled, the dirty effect is stopped whatever v says.
        if (enabled)
        {
            if (v)
            {
                _aniCtrl.PlayEmotionEffect(McDef.McPetEmotion.DIRTY);
            }
            else
            {
                _aniCtrl.StopEmotionEffect(McDef.McPetEmotion.DIRTY);
            }
        }
        else
        {
            _aniCtrl.StopEmotionEffect(McDef.McPetEmotion.DIRTY);
        }
    }
    public void InjectVaccine()
    {
        // Sets the fields directly, so the animator isCalled bool is left alone. An idle pet then
        // comes over, and the vaccine starts once it is in front of the player and sick.
        isCalled = true;
        isInjectVaccine = true;
    }

    /// <summary>
    /// Queues the path waypoints followed by the exact target, and only clears the old queue when a
    /// path exists. With no route it raises finishComing or finishMoving according to _state, which
    /// during enterState is still the previous state.
    /// </summary>
    private void MoveToPosition(Vector3 target)
    {
        _nextDecidedPos = target;
        _aniCtrl.SetAnimatorConditionBool("isMoving", true);
        var path = Builder.FarmPathFinder.FindPath(
            GameWorld.Instance.farm,
            transform.position, _nextDecidedPos);
        if (path != null)
        {
            _nextDecidedPath.Clear();
            var p0 = transform.position;
            foreach (var p in path)
            {
                _nextDecidedPath.Enqueue(p);
                Debug.DrawLine(p0, p, Color.green, 5.0f);
                p0 = p;
            }
            _nextDecidedPath.Enqueue(_nextDecidedPos);
        }
        else
        {
            Debug.LogWarningFormat("[Donku Moving] Path finder reports no route from {0} to {1}, and will toss die again.", transform.position, _nextDecidedPos);
            Debug.DrawLine(transform.position, _nextDecidedPos, Color.red, 5.0f);
            switch (_state)
            {
                case BehaviorState.COMING:
                case BehaviorState.GOING_TO_FACILITY:
                    finishComing = true;
                    break;
                case BehaviorState.IDLE_MOVING:
                    finishMoving = true;
                    break;
            }
        }
    }
    /// <summary>
    /// Rejects a new trip while the pet is already heading to, at, or bathing in a facility, or
    /// while a trip is pending. It takes and clears the sleep-trip marker first. On acceptance it
    /// stores the target and options and raises isGoingFacility for Update.
    /// </summary>
    public bool SelectFacility(FarmFacilityHandler handler, Coordinate2D triggerMin, Coordinate2D triggerMax, bool forced = false, bool immediately = false)
    {
        var currentGotoSleep = _isGoToSleep;
        _isGoToSleep = false;
        if (Compare.In(_state, DonkuCommonBehavior.BehaviorState.GOING_TO_FACILITY,
            DonkuCommonBehavior.BehaviorState.GO_TO_OTHER_FACILITY,
            DonkuCommonBehavior.BehaviorState.IN_FRONT_OF_FACILITY,
            DonkuCommonBehavior.BehaviorState.BATHING))
            return false;

        if (!isGoingFacility)
        {
            targetFacility = handler;
            facilityPos1 = triggerMin;
            facilityPos2 = triggerMax;
            forceGoToFacility = forced;
            goToFacilityImmediately = immediately;
            isGoingFacility = true;

            // Books and Bed do not require exercise time

            if (currentPet.ExerciseId <= 0 
                && !currentGotoSleep
                && handler.Facility != null && handler.Facility.Time > 0)
            {
                handler.PreRegister(this);
                currentPet.EndExerciseTime = handler.Facility.Time;
                currentPet.ExerciseId = handler.Facility.ID;
                currentPet.ExerciseInstanceId = handler.Parent.Id;
                // Checked after PreRegister: if the handler lists at least one pet in use, each of
                // the player's pets in that list and this pet get the multi-pet buff. The player
                // data is then marked for sync.
                if (handler.InUseDonkus.Count >= 1)
                {
                    foreach (var pet in currentPet.playerData.PetList)
                    {
                        if (handler.InUseDonkus.Contains(pet.UID))
                        {
                            pet.HasMultiDonkuBuff = true;
                        }
                    }
                    currentPet.HasMultiDonkuBuff = true;
                }
                currentPet.playerData.requireSync = true;
            }

            return true;
        }


        return false;
    }

    public void EndCalling()
    {
        // Clears the field directly, without the animator sync done by the IsCalled setter.
        isCalled = false;
    }

    public bool isBathEnough()
    {
        // Needs a BubbleParticleHandler child. It is used without a null check.
        BubbleParticleHandler bubbleHandler = GetComponentInChildren<BubbleParticleHandler>();
        return bubbleHandler.IsBathEnough;
    }
}
