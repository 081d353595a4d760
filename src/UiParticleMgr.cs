/*
 * Creates particle effects from resource paths at screen positions. Each effect is placed at depth
 * 1 in front of a camera and parented to it, with optional movement to a second point. Callers get
 * the new system, or null on failure, through an optional callback. The instance stored in Awake
 * is exposed as a static accessor.
 */
using UnityEngine;
using DG.Tweening;

public class UiParticleMgr : MonoBehaviour
{
    public const string EFF_COLLECT = "Particle/eff_collect";
    public const string EFF_TOUCH = "Particle/OnTouchParticle";
    public const string EFF_GROWNTH = "Particle/eff_evolu_ui";
    public const string EFF_HIT = "Particle/eff_hit_4x4";

    private const float PARTICLE_STANDARD_Z = 1f;
    private static UiParticleMgr _instance;
    [SerializeField]
    private Camera _cam;

    public delegate void ParticleInPosition(ParticleSystem obj);

    public static UiParticleMgr instance
    {
        get { return _instance; }
    }

    public Camera ParticleCam
    {
        get
        {
            return _cam;
        }
    }

    void Awake()
    {
        // Each Awake overwrites the static reference, so the last awakened manager is the one
        // returned by instance.
        _instance = this;

    }

    void Start()
    {

    }

    public void ShowParticle(string particlePath, Vector2 pos,Camera targetCam = null, ParticleInPosition callback = null)
    {
        // Falls back to the serialized camera when no camera is passed.
        if (targetCam == null) targetCam = _cam;
        ParticleSystem particle = Resources.Load<ParticleSystem>(particlePath);

        if (particle == null)
        {
            // The callback still runs, with null, when the resource is missing, so callers can
            // rely on being called back.
            if (callback != null) callback(null);
            return;
        }
        ParticleSystem ps = Instantiate<ParticleSystem>(particle);
        // Converts the screen point to a world point one unit in front of the camera.
        var worldPos = targetCam.ScreenToWorldPoint(new Vector3(pos.x, pos.y, 1));
        InitParticle(ps, worldPos, targetCam.transform);

        if (callback != null) callback(ps);
    }

    public void ShowParticleAndMove(string particlePath, Vector2 _from, Vector2 _to, float _duration,  Camera targetCam = null , ParticleInPosition callback = null)
    {
        if (targetCam == null) targetCam = _cam;
        var particle = Resources.Load<ParticleSystem>(particlePath);

        // Fails, with a null callback, when the resource is missing or the serialized camera is
        // unset, even if a target camera was passed.
        if (particle == null || _cam == null)
        {
            if (callback != null) callback(null);
            return;
        }

        var Pos1 = targetCam.ScreenToWorldPoint(new Vector3(_from.x, _from.y, PARTICLE_STANDARD_Z));
        var Pos2 = targetCam.ScreenToWorldPoint(new Vector3(_to.x, _to.y, PARTICLE_STANDARD_Z));

        ParticleSystem _ps = Instantiate<ParticleSystem>(particle);
        InitParticle(_ps, Pos1, targetCam.transform);

        StartMove(_ps, Pos2, _duration, callback);
    }

    private void InitParticle(ParticleSystem ps, Vector3 worldPos, Transform parent)
    {
        ps.transform.position = worldPos;
        // Parenting to the camera transform makes the effect follow later camera movement.
        ps.transform.SetParent(parent);
    }

    private void StartMove(ParticleSystem ps, Vector3 t, float d, ParticleInPosition callback = null)
    {
        // Moves in world space with ease-in-out-sine; the callback gets the system only when the
        // move finishes.
        ps.transform.DOMove(t, d).SetEase(Ease.InOutSine).OnComplete(() =>
        {
            if (callback != null) callback(ps);
        });
    }
    // Update is called once per frame
    void Update()
    {

    }


}
