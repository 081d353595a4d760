/*
 * Runs the bath facility and supplies the camera target while bathing. When Use succeeds, it
 * registers itself with the main camera's CameraLerp under its game mode and switches the world to
 * that mode. CameraLerp then places the camera at cameraLocator and aims at the camera's current
 * target, or at this object when there is none. Setting IsUsing turns the collider off and the
 * particle emission on during use, and ending use returns the world to close-up mode.
 */
using UnityEngine;

public class BathHandler : FarmFacilityHandler, ICameraLerpHandler
{
    [SerializeField]
    private ParticleSystem particles;

    public GameWorld.GameMode gameMode = GameWorld.GameMode.kGameModeBath;

    public Transform cameraLocator;

    private CameraLerp cameraLerp;
    /// <summary>
    /// Fetched on first read and then cached. A missing or destroyed component reads as false under
    /// Unity's object check, so it is looked up again on the next read.
    /// </summary>
    private CameraLerp CameraLerp
    {
        get
        {
            if (!cameraLerp && GameWorld)
            {
                cameraLerp = GameWorld.mainCamera.GetComponent<CameraLerp>();
            }
            return cameraLerp;
        }
    }

    private DonkuNormalCamera torbenoCamera;
    private DonkuNormalCamera TorbenoCamera
    {
        get
        {
            if (!torbenoCamera && GameWorld)
            {
                torbenoCamera = GameWorld.mainCamera.GetComponent<DonkuNormalCamera>();
            }
            return torbenoCamera;
        }
    }

    // 燈光和攝影機focal
    public Vector3 Aim
    {
        // Reading TorbenoCamera first fills torbenoCamera, so the field is set before it is
        // dereferenced.
        get { return TorbenoCamera.target ? torbenoCamera.target.position : transform.position; }
    }

    public override void Initialize(bool firstRun)
    {
        base.Initialize(firstRun);
    }

    protected override bool Use()
    {
        if (base.Use())
        {
            CameraLerp cl = CameraLerp;
            // Registration is skipped when the main camera has no CameraLerp, but the game mode
            // still changes.
            if (cl != null)
                cl.RegisterHandler((int)gameMode, this);

            GameWorld.CurGameMode = gameMode;

            return true;
        }
        return false;
    }


    public Vector3 TargetPosition
    {
        get { return cameraLocator.position; }
    }

    public Quaternion TargetRotation
    {
        // Faces from the locator toward Aim, keeping world up.
        get { return Quaternion.LookRotation(Aim - TargetPosition, Vector3.up); }
    }

    /// <summary>
    /// True makes CameraLerp ease an aim point and face it instead of easing the rotation.
    /// </summary>
    public bool LerpByAim { get { return true; } }

    public void Reset()
    {
    }

    public override bool IsUsing
    {
        get { return base.IsUsing; }
        protected set
        {
            // Only a change from true to false switches to close-up; setting false twice, or
            // setting true, does not.
            if (isUsing != value && !value)
            {
                GameWorld.CurGameMode = GameWorld.GameMode.kGameModeCloseUp;
            }
            base.IsUsing = value;
            // While in use the collider is off and emission is on; both reverse when use ends.
            GetComponent<Collider>().enabled = !value;
            Helper.SetEnableEmission(particles, value);
        }
    }
}
