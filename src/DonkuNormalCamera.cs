/*
 * Computes the camera's target position, rotation and aim for the close-up game mode and exposes
 * them to the CameraLerp it registers with. Each frame, when a target exists, it either takes the
 * gyroscope rotation at the fixed locator position or looks from the locator toward the target
 * with pitch clamped to MIN_ANGLE. Gyroscope use follows the VR mode flag from McAppController,
 * subscribed in Awake and removed in OnDestroy.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;


[RequireComponent(typeof(CameraLerp))]
public class DonkuNormalCamera : MonoBehaviour, ICameraLerpHandler
{
    private const float BG_DISTANCE = 60.7f;
    private const float MIN_ANGLE = 1f;
    public Transform target;

    [SerializeField]
    private Transform originalLocation;

    private Quaternion targetRotation;
    private Vector3 targetPosition;
    private Vector3 targetAim;

    private bool gyroscopeEnabled;

    private GameWorld mainGameScene;

    // MAIN CAMERA COMPONENTS
    private Camera mainCamera;
    private CameraLerp cameraLerp;

    private readonly ReallocableArray<RaycastHit> hits = new ReallocableArray<RaycastHit>(10);
    private readonly HashSet<Collider> blockingInstances = new HashSet<Collider>();
    private readonly HashSet<Collider> blockedInstances = new HashSet<Collider>();
    private readonly HashSet<Collider> leaveBlockedInstances = new HashSet<Collider>();
    private readonly HashSet<Collider> removedInstances = new HashSet<Collider>();
    private readonly HashSet<Collider> addedInstances = new HashSet<Collider>();


    public Vector3 TargetPosition { get { return targetPosition; } }
    public Quaternion TargetRotation { get { return targetRotation; } }
    public Vector3 Aim { get { return targetAim; } }

    public bool LerpByAim { get { return false; } }

    public Vector3 TargetEuler { get { return targetRotation.eulerAngles; } }

    public Transform Locator { get { return originalLocation; } }

    private void Awake()
    {
        // Registration is keyed by the close-up game mode value.
        GetComponent<CameraLerp>().RegisterHandler((int)GameWorld.GameMode.kGameModeCloseUp, this);

        McAppController controller = McAppController.instance;
        controller.OnVRModeChanged += ToggleGyroscope;
        // Gyroscope use starts out matching the current VR state.
        gyroscopeEnabled = controller.IsVROn;
    }

    void Start()
    {

        mainCamera = GetComponent<Camera>();
        cameraLerp = GetComponent<CameraLerp>();
        mainGameScene = GameWorld.Instance;

        targetPosition = originalLocation.position;
        targetRotation = Quaternion.identity;
    }
    
    private void mainCamDistanceByLayer()
    {
        // One entry per layer; a zero keeps the camera's far clip distance for that layer.
        float[] distances = new float[32];

        // TOUCH
        distances[19] = 30f;
        mainCamera.layerCullDistances = distances;
    }

    private void OnDestroy()
    {
        McAppController controller = McAppController.instance;
        if (controller)
        {
            controller.OnVRModeChanged -= ToggleGyroscope;
        }
    }


    void Update()
    {
        if (target)
        {
            // The gyroscope path needs both the shared GyroController enabled and VR mode on.
            if (CameraLerp.GyroController.enabled && gyroscopeEnabled)
            {
                UpdateBaseOnGyroscope();
            }
            else
            {
                UpdateBaseOnTarget();
            }
        }
    }

    private void UpdateBaseOnTarget()
    {
        targetAim = target.position;

        Vector3 current = originalLocation.position;

        Vector3 positionDirection = targetAim - current;
        Quaternion newRotation = Quaternion.LookRotation(positionDirection, Vector3.up);
        Vector3 euler = newRotation.eulerAngles;

        Vector3 newPosition = current;

        // eulerAngles.x lies in 0..360, so a downward pitch such as 30 and an upward one such as
        // 350 both exceed MIN_ANGLE and are set to 1 degree. The height is then moved to match: a
        // target 10 units away horizontally at y 0 gives y = tan(1°)·10 ≈ 0.175.
        if (euler.x > MIN_ANGLE)
        {
            float horizontalDistance = new Vector2(positionDirection.x, positionDirection.z).magnitude;
            // Math wise, it is not exactly correct for the angle to tangle but easier and is close enough.
            newPosition.y = targetAim.y + Mathf.Tan(MIN_ANGLE * Mathf.Deg2Rad) * horizontalDistance;
            euler.x = MIN_ANGLE;
        }

        // Rebuilt from the possibly clamped angles; x and z of the position stay at the locator.
        newRotation = Quaternion.Euler(euler);

        targetPosition = newPosition;
        targetRotation = newRotation;
    }

    private void UpdateBaseOnGyroscope()
    {
        // In gyroscope mode the position stays at the locator and only rotation follows the
        // device.
        targetPosition = originalLocation.position;
        targetRotation = CameraLerp.GyroController.RawCalculatedRotation;
    }

    public void Reset()
    {
        GyroController gyro = CameraLerp.GyroController;
        if (gyro && gyro.enabled)
        {
            gyro.ResetLookAt();
        }
    }

    /// <summary>
    /// Ignored while the GyroController is disabled; switching on recentres it through Reset.
    /// </summary>
    public void ToggleGyroscope(bool isOn)
    {
        if (!CameraLerp.GyroController.enabled)
            return;

        gyroscopeEnabled = isOn;
        if (gyroscopeEnabled)
        {
            Reset();
        }
    }
}
