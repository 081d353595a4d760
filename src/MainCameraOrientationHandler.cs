/*
 * Runs the main camera's view. It picks the field of view for the screen orientation and, in
 * landscape, tracks a yaw angle from the gyroscope or an eased aiming direction, clamped to plus
 * or minus ROTATE_Y_MAX. The yaw slides a background sprite across the screen. In farm mode it
 * raycasts from the camera toward the target and keeps sets of Farm-tagged colliders in the way.
 * Update fades those to half transparency and restores the ones that left the line of sight.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using System.Collections.Generic;
using Builder;

public class MainCameraOrientationHandler : MonoBehaviour
{
    private const float BG_DISTANCE = 60.7f;
    private const float MIN_ANGLE = 22.5f;
    private const float ROTATE_Y_MAX = 50f;
    private const float ROTATE_CAM_AIMING_RATIO = 0.08f;

    public GameObject bgSprite;
    public Transform target;

    [SerializeField]
    private FarmManager farmManager;

    private Quaternion targetAngle;

    private DonkuUIController mainGameScene;

    private ScreenOrientation orientation;

    private float _lastGyroY;
    private float _currentRotateY;
    private bool _isRotationNeedInit;


    // MAIN CAMERA COMPONENTS
    private Camera _mainCam;
    private CameraLerp cameraLerp;
    private Vector3 position;
    private Vector3 orignalPosition;
    private bool _lockRotate;
    private bool _isRotateAiming;
    private float _focusDir;
    private readonly ReallocableArray<RaycastHit> hits = new ReallocableArray<RaycastHit>(10);
    private readonly HashSet<Collider> blockingInstances = new HashSet<Collider>();
    private readonly HashSet<Collider> blockedInstances = new HashSet<Collider>();
    private readonly HashSet<Collider> leaveBlockedInstances = new HashSet<Collider>();
    private readonly HashSet<Collider> _removedInstances = new HashSet<Collider>();
    private readonly HashSet<Collider> _addedInstances = new HashSet<Collider>();

    private bool _isRotatingDevice;
    private float _debug;


    private float FIELD_OF_VIEW_LANDSCAPE = 60f;
    private float FIELD_OF_VIEW_PORTAIT = 60f;

    void Start()
    {
        _mainCam = GetComponent<Camera>();
        cameraLerp = GetComponent<CameraLerp>();
        mainGameScene = FindObjectOfType<DonkuUIController>();

        orientation = Screen.orientation;
        orignalPosition = position = transform.position;
        float height = 1f;
        float width = 1f;
        switch (orientation)
        {
            case ScreenOrientation.LandscapeLeft:
            case ScreenOrientation.LandscapeRight:
                height = Screen.height;
                width = Screen.width;
                break;
            case ScreenOrientation.Portrait:
            case ScreenOrientation.PortraitUpsideDown:
                height = Screen.width;
                width = Screen.height;
                break;
        }
        // Converts across the long/short screen ratio. For 1920x1080 in either orientation:
        // 2·atan(1920/1080·tan 30°) ≈ 91.5°. Using that vertical FOV in portrait gives a 60°
        // horizontal span, matching landscape's 60° vertical. Other orientations leave width =
        // height = 1, giving 60.
        FIELD_OF_VIEW_LANDSCAPE = 2f * Mathf.Atan(width * Mathf.Tan(FIELD_OF_VIEW_PORTAIT * Mathf.Deg2Rad / 2f) / height) * Mathf.Rad2Deg;
        changeMainCameraFieldOfView();
        // The same setup is applied again one second later.
        DOVirtual.DelayedCall(1f, () =>
        {
            changeMainCameraFieldOfView();
        });
    }
    public Vector3 OrignalPosition
    {
        get { return orignalPosition; }
    }


    public void changeMainCameraFieldOfView()
    {
        switch (orientation)
        {
            case ScreenOrientation.LandscapeLeft:
            case ScreenOrientation.LandscapeRight:
                GetComponent<Camera>().fieldOfView = FIELD_OF_VIEW_PORTAIT;
                // The gyroscope runs only in landscape; the init flag makes the next gyro sample a
                // new baseline and yaw restarts at 0.
                Input.gyro.enabled = true;
                _isRotationNeedInit = true;
                _currentRotateY = 0;
                updateRotateYEvent();
                break;
            case ScreenOrientation.Portrait:
            case ScreenOrientation.PortraitUpsideDown:
                GetComponent<Camera>().fieldOfView = FIELD_OF_VIEW_LANDSCAPE;
                Input.gyro.enabled = false;
                _isRotationNeedInit = false;

                break;
        }
    }

    public void setLockRotate(bool b)
    {
        _lockRotate = b;
    }

    public void setRotateAiming(bool b, float dir)
    {
        _isRotateAiming = b;
        if (b)
        {
            _isRotationNeedInit = true;
        }
        _focusDir = dir;
    }

    void Update()
    {
        bool alreadyRotate = false;
        // Orientation is polled each frame and the FOV reapplied on change.
        if (orientation != Screen.orientation)
        {
            orientation = Screen.orientation;
            changeMainCameraFieldOfView();
        }
        if (orientation == ScreenOrientation.LandscapeLeft || orientation == ScreenOrientation.LandscapeRight)
        {
            if (!_lockRotate)
            {
                if (_isRotateAiming)
                {
                    _rotateAiming();
                }
                else
                {
                    if (!_changeRotationByGyro(_isRotationNeedInit))
                    {
                        alreadyRotate = true;
                    }
                    // Only the first gyro sample after a reset serves as the baseline.
                    _isRotationNeedInit = false;
                }
            }
        }
        ChangeRotationByTarget(alreadyRotate);

        // Each collider needs a FarmItemInstance in its parents; blocking ones are set to half
        // transparency every frame.
        foreach (Collider c in blockingInstances)
        {
            c.GetComponentInParent<FarmItemInstance>().SetTransparency(0.5f);
        }

        // Restored once, then the set is cleared so the restore is not repeated.
        foreach (Collider c in leaveBlockedInstances)
        {
            c.GetComponentInParent<FarmItemInstance>().SetTransparency(1f);
        }

        leaveBlockedInstances.Clear();
    }

    private void _rotateAiming()
    {
        // Eases 8% of the way toward _focusDir per frame: from 0 toward 40 it gives 3.2, then
        // about 6.1.
        _currentRotateY = _focusDir * ROTATE_CAM_AIMING_RATIO + _currentRotateY * (1 - ROTATE_CAM_AIMING_RATIO);
        Vector3 euler = targetAngle.eulerAngles;
        euler.y = _currentRotateY;
        updateRotateYEvent();
    }

    public void resetRotation()
    {
        _currentRotateY = 0;
        updateRotateYEvent();
    }

    public void setTargetPosition()
    {
        ChangeRotationByTarget(true);
    }

    private bool _changeRotationByGyro(bool firstTime)
    {
        if (!Input.gyro.enabled)
            return false;

        Quaternion rotate = new Quaternion(Input.gyro.attitude.w, Input.gyro.attitude.x, Input.gyro.attitude.y, Input.gyro.attitude.z);

        if (!firstTime)
        {
            // Wraps the change into -180..180: from 350 to 5 gives -345, corrected to +15.
            float diff = rotate.eulerAngles.y - _lastGyroY;
            if (diff > 180)
            {
                diff -= 360;
            }
            else if (diff < -180)
            {
                diff += 360;
            }
            // A change over 3.8 degrees counts as turning, with 3.8 removed: 10 becomes 6.2 and
            // adds 3.1 to yaw. Below 0.01 turning stops. In between, the previous status holds.
            // _lastGyroY moves only while turning, so slow drift builds up until it passes 3.8.
            if (Mathf.Abs(diff) > 3.8f)
            {
                _isRotatingDevice = true;
                diff += diff > 0 ? -3.8f : 3.8f;
            }
            else if (Mathf.Abs(diff) < 0.01f)
            {
                _isRotatingDevice = false;
            }
            if (_isRotatingDevice)
            {
                _currentRotateY += diff / 2;
                _lastGyroY = rotate.eulerAngles.y;
            }
        }
        else
        {
            _debug = rotate.eulerAngles.y;
            _lastGyroY = rotate.eulerAngles.y;
        }
        // Yaw is held within ±50 degrees.
        if (_currentRotateY > ROTATE_Y_MAX)
        {
            _currentRotateY = ROTATE_Y_MAX;
        }
        else if (_currentRotateY < -ROTATE_Y_MAX)
        {
            _currentRotateY = -ROTATE_Y_MAX;
        }


        targetAngle = Quaternion.Euler(Vector3.up * _currentRotateY);
        return true;
    }

    private bool ChangeRotationByTarget(bool update)
    {
        // no raycast when in field
        if (GameWorld.Instance.CurGameMode != GameWorld.GameMode.kGameModeFarm)
        {
            if (blockingInstances.Count > 0)
            {
                leaveBlockedInstances.UnionWith(blockingInstances);
                blockingInstances.Clear();
            }

            if (blockedInstances.Count > 0)
            {
                leaveBlockedInstances.UnionWith(blockedInstances);
                blockedInstances.Clear();
            }
            return true;
        }

        if (target)
        {
            Vector3 diff = target.position - transform.position;

            Quaternion newRotation = Quaternion.LookRotation(diff, Vector3.up);
            Vector3 euler = newRotation.eulerAngles;

            Vector3 newPosition = orignalPosition;

            // Same pitch clamp as above with 22.5 degrees; eulerAngles.x in 0..360 means upward
            // pitches are clamped as well.
            if (euler.x > MIN_ANGLE)
            {
                float horizontalDistance = new Vector2(diff.x, diff.z).magnitude;
                // Math wise, it is not exactly correct for the angle to tangle but easier and is close enough.
                newPosition.y = target.position.y + Mathf.Tan(MIN_ANGLE * Mathf.Deg2Rad) * horizontalDistance;

                euler.x = MIN_ANGLE;
                newRotation = Quaternion.Euler(euler);
            }

            //update raycast hits
            hits.Resize(Physics.RaycastNonAlloc(new Ray(transform.position, newRotation * Vector3.forward), hits.UndelyArray, Vector3.Distance(target.position, transform.position)), false);

            // clear the sets
            _removedInstances.Clear();
            _addedInstances.Clear();

            // decide which should be removed
            _removedInstances.UnionWith(blockedInstances);

            // decide which should be added
            foreach (RaycastHit hit in hits)
            {
                if (hit.collider.CompareTag("Farm"))
                {
                    _addedInstances.Add(hit.collider);
                }
            }

            // decide which shouldn't be removed
            _removedInstances.ExceptWith(_addedInstances);

            // The next raycast runs along the clamped view direction up to the target distance.
            // Colliders blocked a frame earlier but not hit now are restored. Tracing a collider
            // hit only in frame 1: frame 1 puts it in blocking, frame 2 moves it to blocked, frame
            // 3 queues its restore, so it stays faded two frames after the last hit.
            leaveBlockedInstances.UnionWith(_removedInstances);

            // updating blocked states
            blockedInstances.Clear();
            blockedInstances.UnionWith(blockingInstances);
            blockingInstances.Clear();
            blockingInstances.UnionWith(_addedInstances);
        }

        updateRotateYEvent();

        return true;
    }


    private void updateRotateYEvent()
    {
        if (bgSprite != null)
        {
            // Screen x = width·(0.5 − yaw/50): yaw 0 centres the sprite, 50 puts it at the left
            // edge, −50 at the right, at depth BG_DISTANCE.
            bgSprite.transform.position = _mainCam.ScreenToWorldPoint(new Vector3((Screen.width * (0.5f - _currentRotateY / ROTATE_Y_MAX * 1)), Screen.height / 2f, BG_DISTANCE));
            bgSprite.transform.rotation = transform.rotation;
        }
    }
}
