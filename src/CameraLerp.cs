/*
 * Moves the camera smoothly toward whatever the active ICameraLerpHandler asks for. Handlers
 * register per game mode, setting CurrentMode picks the matching one, and each Update reads that
 * handler's target position, rotation and aim and eases the transform toward them. Rotation is
 * eased directly, or in aim mode by easing a look-at point and facing it. The class also adds a
 * GyroController, which it exposes statically, keeps a hidden depth-of-field focus object at the
 * aim point, and enables depth of field and bloom only at high quality.
 */
using System.Collections.Generic;
using UnityEngine;

using UnityStandardAssets.ImageEffects;

public class CameraLerp : MonoBehaviour
{
    public int CurrentMode
    {
        get { return mode; }
        set
        {
            // With no handler for the mode, activeCH becomes null and the camera keeps easing
            // toward its last targets.
            handlers.TryGetValue(value, out activeCH);
            mode = value;
            // Reset CameraHandler
            if (activeCH != null)
                activeCH.Reset();
        }
    }

    /// <summary>
    /// Replaces any handler already registered for the mode; if that mode is current, the new
    /// handler takes over at once.
    /// </summary>
    public void RegisterHandler(int mode, ICameraLerpHandler hamburger)
    {
        handlers[mode] = hamburger;
        // Also set activeCH immeadiately
        if (mode == this.mode)
        {
            activeCH = hamburger;
            activeCH.Reset();
        }
    }

    public ICameraLerpHandler GetCameraHandler(int mode)
    {
        ICameraLerpHandler h;
        // Returns null when no handler is registered for the mode.
        handlers.TryGetValue(mode, out h);
        return h;
    }

    static GyroController gyroController;
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null while no CameraLerp exists.
    /// </summary>
    public static GyroController GyroController
    {
        get { return gyroController; }
    }

    private Vector3 targetPosition;
    private Quaternion targetRotation = Quaternion.identity;
    private Vector3 targetAim;

    private Vector3 lerpPosition;
    private Vector3 lerpAim;
    private Quaternion lerpRotation;
    private bool wasLerpByAim;

    public float delta = 0;
    public bool lerpByAim = false;

    private int mode = (int)GameWorld.GameMode.kGameModeFarm;
    private readonly Dictionary<int, ICameraLerpHandler> handlers = new Dictionary<int, ICameraLerpHandler>();

    private DepthOfField dof;
    private Transform dofTarget;
    private BloomOptimized bloom;

    private void Awake()
    {
        // Starting the eased state at the current transform keeps the first frames from jumping.
        targetPosition = lerpPosition = transform.position;
        targetRotation = lerpRotation = transform.rotation;

        Input.gyro.enabled = true;
        gyroController = gameObject.AddComponent<GyroController>();
        dof = GetComponent<DepthOfField>();
        bloom = GetComponent<BloomOptimized>();

        QualityMgr.qualityChange += OnQualityChange;
        // Applies the current quality level now instead of waiting for the next change.
        OnQualityChange(QualityMgr.Instance.QualityLv);
    }

    private void OnQualityChange(McDef.QualityLv qLv)
    {
        switch (qLv)
        {
            case McDef.QualityLv.High:
                ActiveDof(true);
                ActiveBloom(true);
                break;
            case McDef.QualityLv.Mid:
                ActiveDof(false);
                ActiveBloom(false);
                break;
            case McDef.QualityLv.Low:
                ActiveDof(false);
                ActiveBloom(false);
                break;
        }
    }

    private void ActiveBloom(bool active)
    {
        if (bloom)
            bloom.enabled = active;
    }

    private void ActiveDof(bool active)
    {
        if (dof)
            dof.enabled = active;
    }

    private void Start()
    {
        if (dof)
        {
            var go = new GameObject();
            go.name = "DOF Target";
            // HideAndDontSave keeps the object out of the hierarchy and scene saves, which is why
            // OnDestroy destroys it explicitly.
            go.hideFlags = HideFlags.HideAndDontSave;
            dofTarget = go.transform;
        }
    }

    private void OnDestroy()
    {
        gyroController = null;

        if (dofTarget)
            Destroy(dofTarget.gameObject);
        QualityMgr.qualityChange -= OnQualityChange;
    }


    private void Update()
    {
        // Example: a delta of 4 with a 0.025 s frame gives t = 0.1, so each frame covers 10% of
        // the remaining gap. Unscaled time keeps the camera moving when the time scale is 0, and
        // since Lerp clamps t at 1, a product of 1 or more snaps to the target.
        float t = delta * Time.unscaledDeltaTime;
        if (activeCH != null)
        {
            targetPosition = activeCH.TargetPosition;
            targetRotation = activeCH.TargetRotation;
            targetAim = activeCH.Aim;
            lerpByAim = activeCH.LerpByAim;
        }

        lerpPosition = Vector3.Lerp(lerpPosition, targetPosition, t);
        if (lerpByAim)
        {
            // On the first frame of aim mode, the aim point is seeded along the current forward at
            // the target's distance, so the view doesn't snap.
            if (!wasLerpByAim)
                lerpAim = lerpPosition + lerpRotation * Vector3.forward * Vector3.Distance(lerpPosition, targetAim);
            lerpAim = Vector3.Lerp(lerpAim, targetAim, t);
            lerpRotation = Quaternion.LookRotation(lerpAim - lerpPosition, Vector3.up);
        }
        else
            lerpRotation = Quaternion.Lerp(lerpRotation, targetRotation, t);
        wasLerpByAim = lerpByAim;


        if (dof)
        {
            // dofTarget exists only when dof was found in Start, so the same guard covers both.
            dofTarget.position = targetAim;
            dof.focalTransform = dofTarget;
        }

        transform.position = lerpPosition;
        transform.rotation = lerpRotation;
    }

    private ICameraLerpHandler activeCH;
    public ICameraLerpHandler ActiveCameraHandler
    {
        get { return activeCH; }
    }
}

/// <summary>
/// Contract CameraLerp reads every frame from the handler registered for the current mode.
/// </summary>
public interface ICameraLerpHandler
{
    Vector3 TargetPosition { get; }
    Quaternion TargetRotation { get; }
    bool LerpByAim { get; }

    void Reset();
    Vector3 Aim { get; }
}
