/*
 * Moves and turns a camera from touch drags, a gyroscope and an on-screen joystick. One touch is
 * tracked at a time, and its drags shift a target position along moveDirection. Update eases the
 * camera toward that target. Rotation follows GyroController while it is active; otherwise the
 * joystick axes turn the camera, and the joystick is shown only when the gyroscope component
 * starts disabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityStandardAssets.CrossPlatformInput;

public class InfRoomController : MonoBehaviour, ITouchHandler
{
    #region Inspector Fields

    [SerializeField]
    private Transform cameraTransform;

    #endregion


    #region Trivial Fields

    [SerializeField]
    private float lerpScale = 1f, touchScale = 1f;

    [SerializeField]
    private Vector3 moveDirection = Vector3.forward;

    #endregion


    #region Fields

    private GyroController gyroController;

    private Vector2 previousPoint;
    private Vector3 targetPosition;

    /// <summary>
    /// Id of the touch being followed; 0 means none, so a new StartTouch is accepted.
    /// </summary>
    private int handlingTouchId = 0;

    #endregion

    #region Joystick 

    [SerializeField]
    private Transform joystickBg;
    private UnityStandardAssets.CrossPlatformInput.Joystick joystick;

    #endregion

    #region Methods

    private EventSystemMiddleware eventSystemMiddleware;

    void ITouchHandler.HandleTouch(Vector3 screenPoint, int touchId, TouchState touchState)
    {
        // Only the basic touch state bits are kept for the comparisons below.
        touchState &= TouchState.NormalStateMask;
        if (touchState != TouchState.StartTouch && touchId != handlingTouchId)
        {
            return;
        }

        if (touchState == TouchState.StartTouch && handlingTouchId != 0)
        {
            // 이미 다른 터치에 반응하는 중이므로 처리하지 않음.
            return;
        }

        // While the gyro is off and the joystick is moving, drags are ignored, but a lift still ends
        // the tracked touch. New touches then never become tracked.
        if (touchState != TouchState.EndTouch && !gyroController.isActiveAndEnabled && joystick.Moving)
        {
            // 조이스틱이 있는 경우에는 이벤트를 처리해선 안된다.
            return;
        }

        // Dividing by the shorter screen side makes drags resolution independent: on a 1080x1920
        // screen, a 540-pixel drag is 0.5.
        var normalizedPoint = (Vector2)screenPoint / (Mathf.Min(Screen.width, Screen.height));
        switch (touchState)
        {
            case TouchState.StartTouch:
                previousPoint = normalizedPoint;
                handlingTouchId = touchId;
                break;

            case TouchState.Touching:
                // x = cos * X - sin * Y
                // y = sin * X + cos * Y
                var angle = GetScreenPointAngle();
                var delta = (normalizedPoint - previousPoint);

                // The drag is projected onto the on-screen direction of moveDirection, and the
                // target moves the opposite way along moveDirection, scaled by touchScale.
                targetPosition -=  moveDirection * (Mathf.Cos(angle) * delta.x + Mathf.Sin(angle) * delta.y) * touchScale;
                previousPoint = normalizedPoint;
                break;

            case TouchState.EndTouch:
                handlingTouchId = 0;
                break;
        }
    }
        

    public Vector3 Direction {
        get
		{ 
            return moveDirection;
        }
        set
		{
            value.Normalize();
            moveDirection = value;
        }
    }

    public float LerpScale
	{
        get { return lerpScale; }
        set
		{
            // NaN or a value of zero or below becomes 0. The camera then stays where it is.
            lerpScale = !float.IsNaN(value) && value > 0 ? value : 0;
        }
    }

    public Transform CameraTransform
	{
        get { return cameraTransform; }
        set
		{
            // A null transform falls back to this object's own transform.
            cameraTransform = value ? value : transform;
        }
    }

    public Vector3 TargetPosition
	{
        get { return targetPosition; }
        set
		{
            targetPosition = value;
        }
    }

    #endregion

    #region Responder

    private void Awake()
    {
        if (!cameraTransform) cameraTransform = transform;

        gameObject.GetOrAddComponent(ref gyroController);
        targetPosition = cameraTransform.position;

        eventSystemMiddleware = new EventSystemMiddleware(this, EventSystem.current);
        eventSystemMiddleware.Register();

        joystick = joystickBg.GetComp<UnityStandardAssets.CrossPlatformInput.Joystick>("MobileJoystick");
    }

    private void Start()
    {
        // Start runs after GyroController's OnEnable, which disables it on devices without a
        // gyroscope, so those devices get the joystick.
        joystickBg.gameObject.SetActive(!gyroController.enabled);
    }

    private void OnDestroy()
    {
        eventSystemMiddleware.Unregister();
    }

    private void Update()
    {
        var lerpStep = Time.deltaTime * lerpScale;
        // The lerp starts from the camera's own position, so the camera eases toward the target
        // at a frame-rate dependent pace.
        cameraTransform.position = Vector3.Lerp(cameraTransform.position, targetPosition, lerpStep);

        if (gyroController.isActiveAndEnabled)
        {
            cameraTransform.rotation = Quaternion.Lerp(cameraTransform.rotation, gyroController.Rotation, lerpStep);
        }
        else
        {
            // The vertical axis pitches and the horizontal axis yaws by half a degree per unit
            // each frame. Roll is then cleared so the horizon stays level.
            cameraTransform.Rotate(
                -CrossPlatformInputManager.GetAxis("Vertical")*0.5f, 
                CrossPlatformInputManager.GetAxis("Horizontal")*0.5f, 
                0f);

            cameraTransform.rotation = Quaternion.Euler(cameraTransform.rotation.eulerAngles.x, cameraTransform.rotation.eulerAngles.y, 0);
        }
    }

    private float GetScreenPointAngle()
    {
        // Inverse Quaternion 으로 역행렬을 구한다.
        var result = (Vector2)(Quaternion.Inverse(cameraTransform.rotation) * moveDirection);
        // This is the screen-plane angle of moveDirection in camera space. Example: with an
        // unrotated camera and moveDirection forward, x and y are zero, Atan2 gives 0, and
        // horizontal drags move the target.
        return Mathf.Atan2(result.y, result.x);
    }

    #endregion
}
