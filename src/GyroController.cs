/*
 * Turns the gyroscope attitude into a smoothed rotation read through Rotation. OnEnable switches
 * the gyroscope on, or disables the component when none is supported, then calls ResetLookAt.
 * ResetLookAt captures a horizontal calibration from the current attitude, keeps only the yaw of
 * the current result as the camera base, and folds both into the reference rotation. Update maps
 * each new attitude through that reference and base, then eases toward it.
 */
using UnityEngine;

public class GyroController : MonoBehaviour
{
    // Private Variables
    private Gyroscope gyroscope;
    private Compass compass;
    private static readonly Quaternion baseIdentity = Quaternion.Euler(90, 0, 0); // encompasses arbitrary rotation required to initialize "base" to sensible default
    private Quaternion cameraBase = Quaternion.identity;
    private Quaternion calibration = Quaternion.identity;
    private Quaternion baseOrientation = baseIdentity;
    private Quaternion baseOrientationRotationFix = Quaternion.identity;
    private Quaternion referanceRotation = Quaternion.identity;
    private Quaternion rawResultRotation = Quaternion.identity;
    private Quaternion resultRotation = Quaternion.identity;
    /// <summary>
    /// Each Update moves 20% of the remaining way toward the raw rotation, so the smoothing speed
    /// depends on frame rate.
    /// </summary>
    private const float lowPassFilterFactor = 0.2f;
    [SerializeField]
    private bool alignToCompass;

    public Quaternion RawCalculatedRotation
	{
        get { return rawResultRotation; }
    }

    public Quaternion Rotation
    {
        get { return resultRotation; }
        set { resultRotation = value; }
    }

    public bool AlignToCompass
	{
        get { return alignToCompass; }
        set
		{
            alignToCompass = value;
            // Setting false does not switch the compass off.
            if (value) compass.enabled = true;
        }
    }

    //main
    private void Awake()
    {
        gyroscope = Input.gyro;
        compass = Input.compass;
        if (alignToCompass) compass.enabled = true;
    }

    //main
    private void OnEnable() 
    {
        // Without gyroscope support the component disables itself, which others can see through
        // enabled or isActiveAndEnabled.
        if(!SystemInfo.supportsGyroscope) {
            enabled = false;
            return;
        }

        gyroscope.enabled = true;
        ResetBaseOrientation();
        ResetLookAt();
    }

    //main
	private void Update()
	{
        if (!gyroscope.enabled)
            return;
        rawResultRotation = cameraBase * ConvertRotation(referanceRotation * Attitude) * GetRotFix();
        resultRotation = Quaternion.Slerp(resultRotation, rawResultRotation, lowPassFilterFactor);
    }

    /// <summary>
    /// Resets the look at.
    /// </summary>
    public void ResetLookAt()
    {
        // The order matters: the camera base reads resultRotation, and
        // RecalculateReferenceRotation reads the calibration just computed.
        UpdateCalibration(true);
        UpdateCameraBaseRotation(true);
        RecalculateReferenceRotation();
    }

    /// <summary>
    /// Updates the calibration.
    /// </summary>
    /// <param name="onlyHorizontal">If set to <c>true</c> only horizontal.</param>
    public void UpdateCalibration(bool onlyHorizontal)
    {
        if (alignToCompass)
		{
            calibration = Quaternion.identity;
        }
        else
		{
            if (onlyHorizontal) {
                // The device's back axis with z removed gives the horizontal heading. A zero
                // vector falls back to identity.
                var fw = (Attitude) * Vector3.back;
                if (onlyHorizontal)
                    fw.z = 0;
                calibration = fw == Vector3.zero ? Quaternion.identity : Quaternion.FromToRotation(baseOrientationRotationFix * Vector3.up, fw);
            }
            else
                calibration = Attitude;
        }
    }

    /// <summary>
    /// Updates the camera's base rotation.
    /// </summary>
    /// <param name="onlyHorizontal">If set to <c>true</c> only horizontal.</param>
    public void UpdateCameraBaseRotation(bool onlyHorizontal)
    {
        if (onlyHorizontal) {
            var fw = resultRotation * Vector3.forward;
            fw.y = 0;
            // Forward is flattened onto the XZ plane, so only yaw is kept. Looking straight up or
            // down gives identity.
            cameraBase = fw == Vector3.zero ? Quaternion.identity : Quaternion.FromToRotation(Vector3.forward, fw);
        }
        else {
            cameraBase = resultRotation;
        }
    }

    private static Quaternion ConvertRotation(Quaternion q)
    {
        // Negating z and w converts the gyro's right-handed attitude into Unity's left-handed
        // convention.
        return new Quaternion (q.x, q.y, -q.z, -q.w); 
    }

    private Quaternion GetRotFix()
	 {
        return Quaternion.identity;
    }

    /// <summary>
    /// Resets my phone orientation to face forward
    /// </summary>
    private void ResetBaseOrientation()
    {
        baseOrientationRotationFix = GetRotFix();
        baseOrientation = baseOrientationRotationFix * baseIdentity;
    }

    /// <summary>
    /// Recalculates reference system.
    /// </summary>
    private void RecalculateReferenceRotation()
    {
        // Applying this before the attitude cancels the base orientation and the calibration
        // captured at the last reset.
        referanceRotation = Quaternion.Inverse(baseOrientation) * Quaternion.Inverse(calibration);
    }

    private Quaternion Attitude
    {
        get { return gyroscope.attitude; }
    }
}
