/*
 * Orbit camera for the farm, defined by yaw, pitch and distance around an aim point and driven by
 * touches reported by RaycastCamera. Each touch is projected onto the floor plane. One finger pans
 * the aim, and two fingers rotate yaw and pinch-zoom; pitch follows from distance. UpdateTransform
 * turns this state into TargetPosition and TargetRotation, which CameraLerp reads through
 * ICameraLerpHandler, and can write the aim into FarmManager as grid coordinates. Touches are
 * ignored while an item is dragged or outside the farm modes, and isDraggingScene tells
 * FarmManager whether the scene is moving.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(CameraLerp))]
public class FarmCameraController : MonoBehaviour, ICameraLerpHandler
{
    public float yaw = 45, pitch = 30, distance = 10;
    public float maxDistance = 100,
        minDistance = 0;
    [Range(0, 360)] public float minYawAngle = 0;
    [Range(0, 360)] public float maxYawAngle = 360;
    [Range(0, 360)] public float minPitchAngle = 15;
    [Range(0, 360)] public float maxPitchAngle = 85;
    public Vector3 center = Vector3.zero;
    public Bounds validArea;
    /// <summary>
    /// This is validArea shrunk on X and Z as the camera zooms out; it is used to clamp the aim.
    /// </summary>
    [NonSerialized] Bounds clampedValidArea;
    [NonSerialized] GameWorld gameWorld;

    [SerializeField] RaycastCamera raycastCamera;

    [SerializeField] FarmManager farmManager;

    /// <summary>
    /// Normal pointing down with distance 0 makes this the world plane y = 0, where touch rays are
    /// intersected.
    /// </summary>
    Plane floor = new Plane(Vector3.down, 0);

    [SerializeField] Vector3 initialPosition;
    [SerializeField] Vector3 intitialRotation;

    /// <summary>
    /// Holds state for at most two tracked fingers: their ids, whether each ray hit the floor,
    /// floor hits in this transform's local space, and last screen positions.
    /// </summary>
    int point1Id, point2Id;
    bool point1Touching, point2Touching;
    Ray point1Ray, point2Ray;
    Vector3 point1, point2;
    Vector3 screenPoint1, screenPoint2;
    /// <summary>
    /// Gets the target position.
    /// </summary>
    /// <value>The target position.</value>
    public Vector3 TargetPosition
    {
        get
        {
            return targetPosition;
        }
    }
    /// <summary>
    /// Gets the target rotation.
    /// </summary>
    /// <value>The target rotation.</value>
    public Quaternion TargetRotation
    {
        get
        {
            // The gyro rotation is applied on top of the touch-driven rotation.
            return targetRotation * gyroRotation;
        }
    }
    /// <summary>
    /// The target position
    /// </summary>
    Vector3 targetPosition;
    Vector3 referenceAttitudeEuler;
    /// <summary>
    /// The gyro rotation
    /// </summary>
    Quaternion gyroRotation = Quaternion.identity;
    /// <summary>
    /// The target rotation
    /// </summary>
    Quaternion targetRotation;
    /// <summary>
    /// Gets or sets the aim.
    /// </summary>
    /// <value>The aim.</value>
    public Vector3 Aim
    {
        get
        {
            return center;
        }
        set
        {
            clampedValidArea.center = validArea.center;
            // InverseLerp is clamped to 0..1. At minDistance the area keeps its size; at
            // maxDistance it is 5 units smaller on X and Z; halfway it is 2.5 smaller.
            clampedValidArea.size = Vector3.Lerp(validArea.size, validArea.size - new Vector3(5, 0, 5), Mathf.InverseLerp(minDistance, maxDistance, distance));
            center = Helper.Clamp(value, clampedValidArea);
            // The farm's grid center is only updated while FarmManager is active.
            UpdateTransform(farmManager.isActiveAndEnabled);
        }
    }
    /// <summary>
    /// Gets a value indicating whether [lerp by aim].
    /// </summary>
    /// <value><c>true</c> if [lerp by aim]; otherwise, <c>false</c>.</value>
    public bool LerpByAim
    {
        get
        {
            return true;
        }
    }
    Builder.FarmItemInstance draggingInstance;

    #region Unity Messages
    void Awake()
    {
        if (raycastCamera == null)
        {
            // Adds a RaycastCamera when none was assigned, so the warning branch is reached only
            // if AddComponent returns null.
            raycastCamera = gameObject.AddComponent<RaycastCamera>();
        }
        if (raycastCamera != null)
        {
            raycastCamera.onTouchEvent += TouchEvent;
        }
        else
        {
            Debug.LogWarning("Raycast Camera Not Found!");
        }
        GetComponent<CameraLerp>().RegisterHandler((int)GameWorld.GameMode.kGameModeFarm, this);
        // Keeps the inspector's starting distance; OnStartDrag zooms back out to it.
        defaultDistance = distance;
    }

    void Start()
    {
        gameWorld = GameWorld.Instance;
        if (farmManager)
        {
            farmManager.OnEnableChanged.AddListener(OnEnableChanged);
            farmManager.OnStartDragged.AddListener(OnStartDrag);
            farmManager.OnEndDragged.AddListener(OnEndDrag);
            OnAreaExtended();
        }
    }

    void OnDestroy()
    {
        if (raycastCamera)
        {
            raycastCamera.onTouchEvent -= TouchEvent;
        }
        if (farmManager)
        {
            farmManager.OnEnableChanged.RemoveListener(OnEnableChanged);
            farmManager.OnStartDragged.RemoveListener(OnStartDrag);
            farmManager.OnEndDragged.RemoveListener(OnEndDrag);
        }
    }

    void OnEnableChanged()
    {
        var enabled = farmManager.isActiveAndEnabled;
        // Pinch and rotate need multitouch, so it is switched on whenever the farm becomes active.
        if (enabled)
            Input.multiTouchEnabled = true;
        UpdateTransform(enabled);
    }

    void OnStartDrag()
    {
        // When dragging in a new item while zoomed in closer than the default, the camera resets
        // to the default distance. Passing false leaves the farm's grid center untouched.
        if (farmManager.CreateMode && distance < defaultDistance)
        {
            distance = defaultDistance;
            UpdateTransform(false);
        }
        draggingInstance = farmManager.GetInstance(farmManager.DraggingItemId);
    }

    void OnEndDrag()
    {
        draggingInstance = null;
    }

    void OnAreaExtended()
    {
    }

    void TouchEvent(Vector3 screenPoint, Ray ray, Int32 touchId, TouchState touchState)
    {
        // Assumes draggingInstance was set by OnStartDrag whenever DraggingItemId is 0 or above.
        // Clearing both slots stops a stale finger from panning after an item drag or a mode
        // change.
        if ((farmManager && farmManager.DraggingItemId >= 0 && draggingInstance.IsDragging) ||
            !Compare.In(gameWorld.CurGameMode, GameWorld.GameMode.kGameModeFarm, GameWorld.GameMode.kGameModeGrowFarm)
        )
        {
            point1Touching = false;
            point2Touching = false;
            farmManager.isDraggingScene = false;
            return;
        }

        var updateTransform = false;

        // Masking strips extra flag bits so only the basic touch phase selects the case.
        switch (touchState & TouchState.NormalStateMask)
        {
            case TouchState.StartTouch:
                // A new touch takes the first free slot, and a third finger is ignored while two
                // are held. A slot counts as touching only if its ray hits the floor.
                if (!point1Touching)
                {
                    point1Id = touchId;
                    point1Ray = ray;
                    if (point1Touching = Helper.GetIntersectionPoint(ray, floor, out point1))
                    {
                        // Stored in local space and turned back into world points with
                        // TransformPoint before comparing.
                        point1 = transform.InverseTransformPoint(point1);
                    }
                    screenPoint1 = screenPoint;
                }
                else if (!point2Touching)
                {
                    point2Id = touchId;
                    point2Ray = ray;
                    if (point2Touching = Helper.GetIntersectionPoint(ray, floor, out point2))
                    {
                        point2 = transform.InverseTransformPoint(point2);
                    }
                    screenPoint2 = screenPoint;
                }
                updateTransform = true;
                break;
            case TouchState.Touching:
                updateTransform = true;
                break;
            case TouchState.EndTouch:
                // Ending a touch frees its slot without moving the camera.
                if (touchId == point1Id)
                {
                    point1Touching = false;
                }
                else if (touchId == point2Id)
                {
                    point2Touching = false;
                }
                break;
        }

        if (updateTransform)
        {
            // Only a touch that owns a slot with a floor hit moves the camera.
            if ((touchId == point1Id && point1Touching) || (touchId == point2Id && point2Touching))
            {
                // u and v are the new floor points and uv and uu the new screen points. They start
                // at the old values so the finger that didn't report keeps its position. vv is the
                // pan offset; pitchOffset stays 0 here.
                Vector3 u, v, uv, uu, vv; float yawOffset = 0, pitchOffset = 0, zoomMultiple = 1;
                u = point1;
                v = point2;
                uv = screenPoint1;
                uu = screenPoint2;
                vv = Vector3.zero;
                if (touchId == point1Id)
                {
                    // If the moving finger's ray misses the floor, the whole event is dropped and
                    // the stored points stay as they were.
                    if (!Helper.GetIntersectionPoint(ray, floor, out u))
                    {
                        return;
                    }
                    u = transform.InverseTransformPoint(u);
                    uv = screenPoint;
                }
                else if (touchId == point2Id)
                {
                    if (!Helper.GetIntersectionPoint(ray, floor, out v))
                    {
                        return;
                    }
                    v = transform.InverseTransformPoint(v);
                    uu = screenPoint;
                }
                Vector3 p, q, p1, q1;
                p = transform.TransformPoint(point1);
                q = transform.TransformPoint(point2);
                p1 = transform.TransformPoint(u);
                q1 = transform.TransformPoint(v);
                if (point1Touching && point2Touching)
                {
                    // yawOffset is the change in angle of the line between the fingers; rotating
                    // it from along +X to along +Z gives 90. zoomMultiple is old over new screen
                    // spacing, so spreading from 100 to 200 pixels gives 0.5 and halves the
                    // distance.
                    yawOffset = CalcAngle(p1, q1) - CalcAngle(p, q);
                    zoomMultiple = Vector3.Distance(screenPoint1, screenPoint2) / Vector3.Distance(uv, uu);
                }
                else if (point1Touching)
                {
                    // The aim moves by old minus new floor point, so the ground under the finger
                    // follows it. Dragging a point from (0,0,0) to (1,0,0) shifts the aim by
                    // (-1,0,0).
                    vv = p - p1;
                }
                else if (point2Touching)
                {
                    vv = q - q1;
                }
                // Repeat wraps yaw into 0..360 before it is clamped to the allowed range.
                yaw = Mathf.Clamp(Mathf.Repeat(yaw + yawOffset, 360), minYawAngle, maxYawAngle);
                distance = Mathf.Clamp(distance * zoomMultiple, minDistance, maxDistance);
                // Pitch is derived from distance alone through Helper.ReMapLerpClamped, with the
                // pitch limits passed in reverse order.
                pitch = Helper.ReMapLerpClamped(distance, minDistance, maxDistance, maxPitchAngle, minPitchAngle);
                // The Aim setter re-clamps the point and calls UpdateTransform.
                Aim = Aim + vv;
                // The new points become the baseline for the next event, so movement is applied
                // incrementally.
                point1 = u;
                point2 = v;
                screenPoint1 = uv;
                screenPoint2 = uu;
                // Changes of 0.01 or less in every measure don't count, so a still finger isn't
                // reported as dragging the scene.
                if (Mathf.Abs(yawOffset) > 0.01f || Mathf.Abs(pitchOffset) > 0.01f || Mathf.Abs(zoomMultiple - 1) > 0.01f || Mathf.Abs(vv.magnitude) > 0.01f)
                {
                    farmManager.isDraggingScene = true;
                }
            }
        }
        if (!point1Touching && !point2Touching)
        {
            farmManager.isDraggingScene = false;
        }
    }

    void UpdateTransform(bool updateFarmCenter)
    {
        // The offset (1,1,0) is rotated by pitch and yaw and scaled by distance from the center.
        // With pitch 0, yaw 0 and distance 10, the camera sits at center + (10,10,0).
        targetPosition = Quaternion.Euler(pitch, yaw, 0) * new Vector3(1, 1, 0) * distance + center;
        var rotationVector = center - targetPosition;
        if (SystemInfo.supportsGyroscope && Input.gyro.enabled)
        {
            // With the gyroscope active, the look direction is flattened to horizontal, leaving
            // tilt to gyroRotation in TargetRotation.
            rotationVector.y = 0;
        }
        targetRotation = Quaternion.LookRotation(rotationVector);

        if (!updateFarmCenter)
            return;
        // Converts the aim to block indices measured from validArea's minimum corner. World Z uses
        // BlockSize.y. Example: center.x 12, min.x 2, block width 2 gives centerX 5.
        farmManager.centerX = Mathf.RoundToInt((center.x - validArea.min.x) / farmManager.BlockSize.x);
        farmManager.centerY = Mathf.RoundToInt((center.z - validArea.min.z) / farmManager.BlockSize.y);
    }

    float defaultDistance;
    #endregion

    static float CalcAngle(Vector3 a, Vector3 b)
    {
        // Returns the heading in degrees of the a-to-b line on the XZ plane, in -180..180.
        return Mathf.Atan2(b.z - a.z, b.x - a.x) * Mathf.Rad2Deg;
    }

    #region Gyroscope
    void Update()
    {
    }

    void UpdateBaseOnGyroscope()
    {
        // Copies the current gyro rotation, which TargetRotation multiplies in.
        gyroRotation = CameraLerp.GyroController.Rotation;
    }

    /// <summary>
    /// Reset this instance.
    /// </summary>
    public void Reset()
    {
        // Recalibrates the gyro controller.
        CameraLerp.GyroController.UpdateCalibration(true);
    }
    #endregion
}
