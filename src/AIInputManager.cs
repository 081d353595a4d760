/*
 * Turns raw screen touches into higher-level input events (touch down, drag start, dragging,
 * slash, double click, release) and raises them through DidReceiveInputControl. Awake registers
 * the component as a touch handler behind a middleware chain, so every touch arrives in
 * HandleTouch, which follows a single touch id from start to end. Timing and positions from
 * earlier calls are kept in fields, so a release is judged against the previous release (double
 * click) and against its own start (slash). A click on the farm clears the pending click count, so
 * it cannot pair into a double click.
 */
using System.Diagnostics;
using UnityEngine;
using Builder;
using UnityEngine.Events;

/// <summary>
/// Every call in the shown code passes null for info.
/// </summary>
public delegate void DidReceivedInput(InputManager.InputControl inputEvent, Vector2 touchPosition, System.Collections.Generic.Dictionary<string, object> info);


public class InputManager : MonoBehaviour, ITouchHandler
{

    /// <summary>
    /// Seconds allowed between two releases for them to form a double click.
    /// </summary>
    private const float DBL_CLICK_TIME = 0.2f;
    private const float LONG_CLICK_TIME = 0.2f;
    private const float START_FLICK_DY = 0.1f;
    private const float NOT_FLICK_DY = -0.05f;
    public const float SLASH_MAX_DY = 0.5f;
    public const float SLASH_MIN_DX = 0.2f;
    private const float FLICK_MIN_SPEED = 0.3f;

    public const float ITEM_INIT_Z = 0.36f;

    public bool isInputMgrTurnOn = false;
    public bool isItemPress = false;
    public bool isSpongePress = false;
    public HoldState holdState = HoldState.NONE;

    public enum HoldState
    {
        NONE,
        HOLD_ITEM,
        CARESS,
        SPONGE
    };
    private GameObject _currentItem;
    public enum InputControl
    {
        kInputUnknown = 0,
        kInputDoubleClick = 1,
        kInputTouchDown = 2,
        kInputStartDrag = 3,
        kInputDraging = 4,
        kInputReleaseTouch = 5,
        kInputSlash = 6,
        kTotalInputControl = 7,
    };

    public enum TouchState
    {
        NONE,
        SINGLE_CLICK,
        DOUBLE_CLICK,
        FLICK,
        STARTHOLD,
        HOLD,
        ENDHOLD,
    };


    // Variables for Mouse Input
    private int _clickCount = 0;
    /// <summary>
    /// Shorter screen side in pixels, set in Awake, so slash thresholds are fractions of it.
    /// </summary>
    private float _refHeight;
    private bool _isFlicking = false;
    private float _flickTime = 0.0f;
    private bool _isSlashing = false;
    private float _slashTime = 0.0f;
    private int _selectedItemID = 1;
    private float _pressTime = -1.0f;
    private float _releaseTime = -1.0f;
    private Vector2 _startFlickPos = new Vector2();
    private Vector2 _startSlashPos = new Vector2();


    private Vector2 lastPos = Vector2.zero;
    private Vector2 touchPos = Vector2.zero;
    private Vector3 beginPosition = Vector3.zero;


    private Camera _mainCam;
    private DonkuCommonBehavior _bMgr;

    private TouchMiddleware middleware;
    private float lastReleaseTouchTime;

    public event DidReceivedInput DidReceiveInputControl;

    /// <summary>
    /// -3 means no touch is owned; the first StartTouch claims the id and EndTouch of that id frees
    /// it.
    /// </summary>
    private int touchingId = -3;


    private UnityEvent onclicked;


    void ITouchHandler.HandleTouch(Vector3 screenPoint, int touchId, global::TouchState _state)
    {
        Vector2 thisPos = screenPoint;
        Vector2 dif = thisPos - lastPos;



        float now = Time.time;
        float dt = now - previousTime;
        previousTime = now;

        // Seconds since the previous tracked release, used for the double-click window.
        float releasedTime = Time.time - lastReleaseTouchTime;

        // Once the window has passed, a pending first click can no longer pair, so the count is
        // dropped.
        if (releasedTime > DBL_CLICK_TIME)
        {
            _clickCount = 0;
        }
        // ANDing with NormalStateMask strips other bits so only the base start, touching or end
        // state is matched.
        switch (_state & global::TouchState.NormalStateMask)
        {
            case global::TouchState.StartTouch:
                beginPosition = screenPoint;
                DidReceiveInputControl(InputControl.kInputTouchDown, screenPoint, null);
                beginTime = now;
                // A start while another touch is owned still raises touch down but does not take
                // ownership.
                if(touchingId < -2)
                {
                    touchingId = touchId;
                }
                break;

            case global::TouchState.Touching:
                // Moves from a touch that is not owned are ignored, and lastPos is not updated for
                // them.
                if(touchingId != touchId)
                {
                    return;
                }

                // While a first click is pending, motion does not start a drag; a drag starts when
                // the point moved more than 5 pixels since the previous call.
                if (_clickCount <= 0)
                {
                    if (!isDraging && Mathf.Abs(Vector2.Distance(thisPos, lastPos)) > 5)
                    {
                        DidReceiveInputControl(InputControl.kInputStartDrag, screenPoint, null);
                        isDraging = true;
                    }
                    else if (isDraging)
                    {
                        DidReceiveInputControl(InputControl.kInputDraging, screenPoint, null);
                    }
                }
                break;

            case global::TouchState.EndTouch:
                if (touchingId != touchId)
                {
                    return;
                }
                touchingId = -3;

                bool isSendingEvent = false;
                
                // Example: previous click released at (200,200) 0.15 s ago; this press began at
                // (205,200) and ends at (210,202), 5.4 px from its start and 10.2 px from the
                // earlier click, so it is a double click.
                if (releasedTime < DBL_CLICK_TIME && _clickCount >= 1 && Vector2.Distance(beginPosition, thisPos) < 15 && Vector2.Distance(touchPos, thisPos) < 125)
                {
                    DidReceiveInputControl(InputControl.kInputDoubleClick, screenPoint, null);
                    _clickCount = 0;
                }
                else
                {
                    Vector3 padiff = beginPosition - screenPoint;

                    // FLICK_MIN_SPEED acts as a time limit in seconds. Example with _refHeight
                    // 720: 200 px horizontal gives 0.28 > 0.2, 50 px vertical gives 0.07 < 0.5,
                    // and 0.2 s < 0.3, so a slash is raised.
                    if (Mathf.Abs(padiff.x / _refHeight) > SLASH_MIN_DX && Mathf.Abs(padiff.y / _refHeight) < SLASH_MAX_DY && now - beginTime < FLICK_MIN_SPEED)
                    {
                        DidReceiveInputControl(InputControl.kInputSlash, screenPoint, null);
                        isSendingEvent = true;
                    }
                    else
                    {
                        // Records this release as a first click and where it happened, for pairing
                        // with the next one.
                        _clickCount = 1;
                        touchPos = thisPos;
                        isSendingEvent = true;
                    }
                    
                }


                if (isDraging && !isSendingEvent)
                {
                    _clickCount = 0;
                }
                // Every release ends the drag, so the next touch starts its own.
                isDraging = false;

                // Starts the double-click window for the next release.
                lastReleaseTouchTime = Time.time;


                // Release is raised for every owned end, after any double click or slash event.
                DidReceiveInputControl(InputControl.kInputReleaseTouch, screenPoint, null);
                break;
        }

        lastPos = thisPos;
    }

    // Use this for initialization
    void Awake()
    {
        // The handler is wrapped in two middleware layers and the outer one is registered;
        // OnDestroy unregisters it.
        middleware = new EventSystemMiddleware(this);
        middleware = new SingleTouchMiddleware(middleware);
        middleware.Register();

        // Calculate the reference height for flicking velocity
        _refHeight = Mathf.Min(Screen.height, Screen.width);

        // Needs an object tagged MainCamera carrying both a Camera and a RaycastColliderCamera.
        _mainCam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();

        cameraHandler = _mainCam.GetComponent<RaycastColliderCamera>();

        cameraHandler.onTouchEvent += new DragCallbackHandler(RaycastHandled);
    }

    void OnDestroy()
    {
        middleware.Unregister();
        if (cameraHandler)
        {
            // A new delegate for the same target and method compares equal, so this removes the
            // one added in Awake.
            cameraHandler.onTouchEvent -= new DragCallbackHandler(RaycastHandled);
        }

        if (onclicked != null)
            onclicked.RemoveListener(OnFarmClicked);
    }

    void Start()
    {
        lastReleaseTouchTime = Time.time;
        

        GameWorld world = GameWorld.Instance;
        // Without a world or farm no listener is added and onclicked stays null, which OnDestroy
        // checks.
        if (!world)
            return;

        FarmManager farm = world.farm;
        if (!farm)
            return;

        onclicked = farm.OnClickHandled;
        onclicked.AddListener(OnFarmClicked);
    }


    // - Input Functions
    void RaycastHandled(Vector3 screenPoint, Ray ray, int touchId, global::TouchState touchState)
    {
        return;
    }

    void OnFarmClicked()
    {
        UnityEngine.Debug.Log("On Farm Clicked");
        // Clearing the count stops this click from pairing into a double click and lets the next
        // motion start a drag.
        _clickCount = 0;
    }

    void onDblClickCall(Vector2 pos)
    {
        DidReceiveInputControl(InputControl.kInputDoubleClick, pos, null);
    }

    private float beginTime;
    private bool isDraging;
    private readonly Vector3 NORMAL_THROW_WEIGHT = new Vector3(1f, 2f, 0.8f);
    private float previousTime;
    private RaycastColliderCamera cameraHandler;
}
