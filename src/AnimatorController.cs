/*
 * Drives a pet model's Animator and particle effects. Awake finds the Animator and effect
 * components, subscribes to every state machine behaviour's state-change event and attaches each
 * named particle effect to its locator; OnDestroy drops those subscriptions. Game code sets
 * animator parameters through the Set methods and plays or stops effects by emotion or by name
 * through the emitter. Each frame Update records the layer 0 state, and LateUpdate bends the head
 * toward lookAtPosition after animation has posed it. State exits are re-raised as events and can
 * start effects, and material helpers swap textures on chosen renderers or tint the collected
 * emissive materials.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Signature of OnAnimatorClipChanged, raised with layer 0's current clip when a state exits.
/// </summary>
public delegate void OnAnimatorClipChange(AnimatorClipInfo info);
/// <summary>
/// Signature of OnAnimatorStateChange; the behaviour's arguments are passed through unchanged,
/// together with the raising controller.
/// </summary>
public delegate void OnAnimatorStateChanged(AnimatorController ac, AnimatorState state, Animator animator, AnimatorStateInfo animatorinfo, int layerindexx);

public class AnimatorController : FENSALIXBaseObject 
{
    public event OnAnimatorClipChange OnAnimatorClipChanged;
    public event OnAnimatorStateChanged OnAnimatorStateChange;

    private void Awake()
    {
        // The rest of Awake dereferences animator, effectEmittor and effectLocator, so these
        // lookups must succeed first.
        animator = GetComp<Animator>("model");
        effectEmittor = GetComp<TorbenoEffectEmitter>("DragonEffect");
        effectLocator = GetComp<TorbenoEffectLocator>("DragonEffect");
        // Every BaseAnimatorStateHandler behaviour on the controller is subscribed, and OnDestroy
        // unsubscribes this same array.
        animatorStateinfos = animator.GetBehaviours<BaseAnimatorStateHandler>();
        foreach (var stateinfo in animatorStateinfos) 
		{
            stateinfo.AnimatorStateChangeEvent += AnimatorStateChanged;
        }
        initParticle();
    }

    void initParticle()
    {
        // Each name here becomes the key that PlayEmotionEffect and PlayParticleSystem use later.
        // Every effect starts with emission off, and an effect whose locator is null is not
        // registered.
        effectEmittor.InitParticle("eff_sweat", effectLocator.LocSweat, false);
        effectEmittor.InitParticle("eff_eat", effectLocator.LocEat, false);
        effectEmittor.InitParticle("eff_exclamationmark", effectLocator.LocAert, false);
        effectEmittor.InitParticle("eff_sleep", effectLocator.LocSleep, false);
        effectEmittor.InitParticle("eff_sleepBubble", effectLocator.LocSleepBuble, false);
        effectEmittor.InitParticle("eff_tear", effectLocator.LocTear, false);
        effectEmittor.InitParticle("eff_angrySmoke", effectLocator.LocAngry, false);
        effectEmittor.InitParticle("eff_heart", effectLocator.LocHeart, false);
        effectEmittor.InitParticle("eff_laugh", effectLocator.LocLaugh, false);
        effectEmittor.InitParticle("eff_fly_animat", effectLocator.LocFly, false);
        effectEmittor.InitParticle("eff_bath_finish", effectLocator.LocBathFinish, false);
    }

    private void Start()
    {
        // Cached only when a head bone is assigned; LateUpdate overwrites it every frame anyway.
        if (headTrans != null)
            defaultHeadRotation = headTrans.rotation;
        additiveGlowMaterials.Clear();
        // Collects the materials of child renderers, leaving out particle renderers; the set drops
        // duplicates, so SetAdditiveColor touches each material once.
        additiveGlowMaterials.UnionWith(gameObject.GetComponentsInChildren<Renderer>()
                               .Where(content => !(content is ParticleSystemRenderer))
                               .SelectMany(content => content.materials));
    }

    private void OnDestroy()
    {
        foreach (var stateinfo in animatorStateinfos) 
		{
            stateinfo.AnimatorStateChangeEvent -= AnimatorStateChanged;
        }
    }

    public Dictionary<string, GameObject> gameObjectMap = new Dictionary<string,GameObject>();
    private GameObject FindGameObject(string name)
    {
        // Returns the map's entry for the name, or falls back to the factory that searches the
        // hierarchy for that child.
        return gameObjectMap.GetOrDefault(name, () => Helper.DeepFindChild(transform, name).gameObject);
    }

    /// <summary>
    /// When false, LateUpdate leaves the animated head pose alone; OnAnimatorIK still applies the
    /// look-at.
    /// </summary>
    public bool enableCustomIK = true;
    private readonly HashSet<Material> additiveGlowMaterials = new HashSet<Material>();

    void Update()
    {
        // Only layer 0 is watched. stateInfo starts as a default value, so the first frame whose
        // hash differs records the current state.
        if (animator.GetCurrentAnimatorStateInfo(0).shortNameHash != stateInfo.shortNameHash)
        {
            this.OnAnimatorStateChanged(animator.GetCurrentAnimatorStateInfo(0));
        }
    }
    AnimatorStateInfo stateInfo = new AnimatorStateInfo();
    private void OnAnimatorStateChanged(AnimatorStateInfo newState)
    {
        stateInfo = newState;
    }

    AnimatorClipInfo lastInfo = new AnimatorClipInfo();


    /// <summary>
    /// Runs after the Animator has posed the bones, so the head changes below override the
    /// animation; it needs both bones and does nothing while enableCustomIK is off.
    /// </summary>
    void LateUpdate()
    {
        if (!enableCustomIK)
            return;

        if (headTrans == null)
            return;
        if (neckTrans == null)
            return;

        var neckToHead = headTrans.position - neckTrans.position;
        var neckToTarget = lookAtPosition - neckTrans.position;
        // This axis is perpendicular to both the target direction and the neck-to-head bone, and
        // the head swings about it.
        var normalFromTargetToUp = Vector3.Cross(neckToTarget, neckToHead);

        //計算轉頭時 'A' angle. cos A = adj. / hyp. = lenHeadToProject / lenHeadtoTarget
        float rotationAngle = Mathf.Acos(neckToHead.magnitude / neckToTarget.magnitude) * Mathf.Rad2Deg;

        //'B' angle is the diff between the paralllel line and vector head to target
        float angleForLineAtHeadtoProject = Vector3.Angle(neckToHead, neckToTarget);
        // The swing is the angle between bone and target minus the Acos angle, clamped to
        // ±MAX_HEAD_BONE_ANGLE. Example: with a 0.5 bone and a target 1 away, Acos(0.5) = 60°. At
        // 65° between them the swing is 5°; at 90° it is 30°, clamped to 10°.
        rotationAngle = Mathf.Max(Mathf.Min(angleForLineAtHeadtoProject - rotationAngle, MAX_HEAD_BONE_ANGLE), -MAX_HEAD_BONE_ANGLE);

        // A negative angle about Cross(target, bone) turns the bone toward the target.
        var headRotOffset = Quaternion.AngleAxis(-rotationAngle, normalFromTargetToUp);

        var rot1 = Quaternion.FromToRotation(Vector3.forward, neckToHead) * headRotOffset;
        // The rotated direction is placed at the original bone length from the neck, so the
        // neck-to-head distance is kept.
        var targetRelativePosInOppsiteLookatDir = (rot1 * Vector3.forward).normalized * neckToHead.magnitude + neckTrans.position;
        // lookAtWeight blends this point with the animated position: 0 keeps the animation and 1
        // uses the computed point.
        headTrans.position = targetRelativePosInOppsiteLookatDir * lookAtWeight + headTrans.position * (1 - lookAtWeight);

        defaultHeadRotation = headTrans.rotation;
        // Turns the head's up axis so it points from the head toward the target, starting from
        // this frame's animated rotation.
        var rot2 = Quaternion.FromToRotation(defaultHeadRotation * Vector3.up, lookAtPosition - headTrans.position) * defaultHeadRotation;

        //lerp process
        var diff_old = Quaternion.Angle(defaultHeadRotation, rot2);
        // Quaternion.Lerp clamps its factor to 0..1, so a turn of up to MAX_HEAD_ROTATE_ANGLE is
        // kept whole and larger turns are scaled down. Example: at 160° the factor is 0.5, giving
        // about 80°.
        rot2 = Quaternion.Lerp(defaultHeadRotation, rot2, MAX_HEAD_ROTATE_ANGLE / diff_old);
        headTrans.rotation = Quaternion.Lerp(defaultHeadRotation, rot2, lookAtWeight);
    }

    private const float MAX_HEAD_BONE_ANGLE = 10f;
    private const float MAX_HEAD_ROTATE_ANGLE = 80f;

    public Transform neckTrans;
    public Transform headTrans;
    public Vector3 lookAtPosition = new Vector3();
    /// <summary>
    /// Shared by LateUpdate and OnAnimatorIK; a value of 0 leaves both with no effect.
    /// </summary>
    public float lookAtWeight = 0f;

    Quaternion defaultHeadRotation = new Quaternion();

    public void Pause()
    {
        // Freezes the Animator. Resume sets the speed back to 1, whatever speed was in use before.
        animator.speed = 0;
    }

    public void Resume()
    {
        animator.speed = 1;
    }

    /// <summary>
    /// Fires the named trigger and _leaveIdle together. The bool and integer setters fire
    /// _leaveIdle only for true or nonzero values, so clearing a condition doesn't fire it.
    /// </summary>
    public void SetAnimatorTrigger(string name)
    {
        animator.SetTrigger(name);
        animator.SetTrigger("_leaveIdle");
    }

    public void SetAnimatorConditionBool(string namekey, bool v)
    {
        animator.SetBool(namekey, v);
        if (v)
            animator.SetTrigger("_leaveIdle");
    }

    public void SetAnimatorConditionInteger(string namekey, int v)
    {
        animator.SetInteger(namekey, v);
        if (v != 0)
            animator.SetTrigger("_leaveIdle");
    }

    private Animator animator;
    private BaseAnimatorStateHandler[] animatorStateinfos;

    private TorbenoEffectEmitter effectEmittor;
    private TorbenoEffectLocator effectLocator;

    /// <summary>
    /// Parameter names for the Set methods; each must match a parameter defined in the Animator
    /// Controller.
    /// </summary>
    public const string ANIMATOR_PARM_PAUSE_EMOTION = "isPauseEmotion";

    public const string ANIMATOR_PARM_HAPPY_TURN_AROUND = "isHappyTurnAround";

    public const string ANIMATOR_PARM_HAPPY_DANCE_START = "isHappyDanceStart";
    public const string ANIMATOR_PARM_HAPPY_DANCE_STOP = "isHappyDanceStop";

    public const string ANIMATOR_PARM_EAT_FRONT = "startEatFront";

    public const string ANIMATOR_PARM_BATH_SUCCESS = "isBathSuccess";

    public const string ANIMATOR_PARM_AWAKEN = "isAwaken";
    public const string ANIMATOR_PARM_SLAPPING = "isSlapping";
    public const string ANIMATOR_PARM_DRAWING = "isDrawing";
    public const string ANIMATOR_PARM_PLAY_FOOTBALL = "isFootball";
    public const string ANIMATOR_PARM_READING = "isReading";
    public const string ANIMATOR_PARM_SLEEPING = "isSleeping";
    public const string ANIMATOR_PARM_EXERCISE = "isExercise";
    public const string ANIMATOR_PARM_JUMPING = "isJumping";
    public const string ANIMATOR_PARM_PLAY_RUNNING_MACHINE = "isPlayRunningMachine";
    public const string ANIMATOR_PARM_PLAY_DOLL = "isPlayDoll";
    public const string ANIMATOR_PARM_BUILD_BRICKS = "isBuildingBricks";

    public const string ANIMATOR_PARM_IS_MOVING = "isMoving";

    public const string ANIMATOR_PARM_IS_UPSET = "isUpset";
    public const string ANIMATOR_PARM_IS_BATHING = "isBathing";
    public const string ANIMATOR_PARM_DONT_LOOK_AROUND = "dontLookAround";
    public const string ANIMATOR_PARM_IS_LOOKING_PLAYER = "isLookingPlayer";
    public const string ANIMATOR_PARM_IS_CALLED = "isCalled";
    public const string ANIMATOR_PARM_IS_CARESSING = "isCaressing";

    /// <summary>
    /// Unity calls this during the IK pass of layers with IK enabled. It applies the built-in
    /// look-at with the same target and weight, using a body weight of 0.3.
    /// </summary>
    void OnAnimatorIK()
    {
        animator.SetLookAtWeight(lookAtWeight, 0.3f);
        animator.SetLookAtPosition(lookAtPosition);
    }

    //------------------------------------------------------------------
    #region Effect
    public void PlayEmotionEffect(McDef.McPetEmotion emo)
    {
        // NONE, SICK and any unlisted value play nothing; each name must match a key registered in
        // initParticle.
        switch (emo)
        {
            case McDef.McPetEmotion.NONE:
                break;
            case McDef.McPetEmotion.HAPPY:
                PlayParticleSystem("eff_heart");
                break;
            case McDef.McPetEmotion.ANGRY:
                PlayParticleSystem("eff_angrySmoke");
                break;
            case McDef.McPetEmotion.CRY:
                PlayParticleSystem("eff_tear");
                break;
            case McDef.McPetEmotion.SMILE:
                PlayParticleSystem("eff_laugh");
                break;
            case McDef.McPetEmotion.SLEEPY:
                PlayParticleSystem("eff_sleep");
                break;
            case McDef.McPetEmotion.SICK:
                break;
            case McDef.McPetEmotion.DIRTY:
                PlayParticleSystem("eff_fly_animat");
                break;
        }
    }

    public void StopEmotionEffect(McDef.McPetEmotion emo)
    {
        switch (emo)
        {
            case McDef.McPetEmotion.NONE:
                break;
            case McDef.McPetEmotion.HAPPY:
                StopParticleSystem("eff_heart");
                break;
            case McDef.McPetEmotion.ANGRY:
                StopParticleSystem("eff_angrySmoke");
                break;
            case McDef.McPetEmotion.CRY:
                StopParticleSystem("eff_tear");
                break;
            case McDef.McPetEmotion.SMILE:
                StopParticleSystem("eff_laugh");
                break;
            case McDef.McPetEmotion.SLEEPY:
                StopParticleSystem("eff_sleep");
                break;
            case McDef.McPetEmotion.SICK:
                break;
            case McDef.McPetEmotion.DIRTY:
                StopParticleSystem("eff_fly_animat");
                break;
        }
    }
    public void PlayParticleSystem(string name)
    {
        effectEmittor.Emit(name);
    }

    public void OneTimePlayParticleSystem(string name)
    {
        effectEmittor.EmitOneShot(name);
    }

    public void StopParticleSystem(string name)
    {
        effectEmittor.StopEmit(name);
    }
    #endregion

    //------------------------------------------------------------------
    #region Texture & Material

    /// <summary>
    /// 當想要改變這個角色身上的Texture（皮毛、衣服）時，就先寫一個Material並設好，結尾是"_dirty"。
    /// 例：Material:Dragon_dirty
    /// 然後這隻角色的ac上，請手動把上面的Material指定到dirtyComponents這個array宣告裡面（同個prefab內呼叫/只會用到相同的就好，例如衣服衣服皮膚，ＯＯ都是相同的shader)
    /// 之後呼叫ChangeDirtyTexture就能自動改變材質屬性~
    /// 另外，也可以透過前面串接的動畫行為自動呼叫！
    /// 當你想用動畫控制時，就請告訴動畫師你利用了OnAnimatorClipChanged(info.clip.name == "洗澡動畫片段"){}這種形式去call ChangeDirtyTexture(false)~
    /// </summary>
    public Renderer[] dirtyComponents = null;
    public void ChangeDirtyTexture(bool isDirty)
    {
        // The texture choice follows the player's current pet, not this model.
        McPetData data = StaticDataManager.Instance.getPetModelTexture(PlayerDataManager.Instance.PlayerData.CurrentPet.PID);
        // From a Resources folder, loads <PrefabName>_dirty when dirty and <PrefabName> when
        // clean.
        Material mt = Resources.Load(isDirty ? data.PrefabName + "_dirty" : data.PrefabName) as Material;

        // When the material isn't found, the renderers keep their current material.
        if (data != null && mt == null)
            return;

        foreach (var renderer in dirtyComponents)
        {
            // Every renderer in dirtyComponents gets the same material.
            renderer.material = mt;
        }
    }

    public void SetAdditiveColor(Color color)
    {
        // Relies on the set filled in Start; materials added after Start aren't tinted.
        foreach (var material in additiveGlowMaterials)
        {
            material.SetColor("_EmissionColor", color);
        }
    }
    #endregion

    private void AnimatorStateChanged(AnimatorState state, Animator animator, AnimatorStateInfo animatorinfo, int layerindexx)
    {
        // Every event is forwarded first, whether it is an enter or an exit.
        if (OnAnimatorStateChange != null) OnAnimatorStateChange(this, state, animator, animatorinfo, layerindexx);
        switch (state)
        {
            case AnimatorState.OnStateExit:
                // Reads the first current clip of layer 0, so it assumes a clip is playing there.
                var info = animator.GetCurrentAnimatorClipInfo(0)[0];
                if (OnAnimatorClipChanged != null)
                    OnAnimatorClipChanged(animator.GetCurrentAnimatorClipInfo(0)[0]);

                switch(info.clip.name)
                {
                    // When the current clip at a state exit is sleep loop, the sleepy effect
                    // starts; nothing in this method stops it.
                    case "sleep loop":
                        PlayEmotionEffect(McDef.McPetEmotion.SLEEPY);
                        break;
                    default:
                        break;
                }
                break;
            case AnimatorState.OnStateEnter:
                break;
        }
    }
}
