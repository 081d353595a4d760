/*
 * Connects one pet data object to its on-screen model: the required animator, voice, emoji and
 * behavior components, plus touch selection. Awake caches components and hooks animator clip
 * changes. Start registers selection colliders with the raycast camera and listens for current-pet
 * changes from GameWorld, or from player data when there is no world. setPet binds a McPet's poo,
 * update and emoji events, replays queued poo and, when requireAI is set, configures the behavior
 * component from the pet's static data. Clip changes then drive emoji playback, snoring and voice
 * lines, and OnDestroy removes the same subscriptions.
 */
using System;
using UnityEngine;
[RequireComponent(typeof(AnimatorController))]
[RequireComponent(typeof(DonkuVoiceMgr))]
[RequireComponent(typeof(EmojiAnimation))]
[RequireComponent(typeof(DonkuCommonBehavior))]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(CapsuleCollider))]
public class RuntimeDonku : FENSALIXBaseObject
{
    private AnimatorController _animatorMgr;
    private McPet _pet;
    [SerializeField]
    private Transform locator;
	private EmojiAnimation _emojiAnimation;
    private DonkuCommonBehavior commonBeahavior;
    private DonkuVoiceMgr _voiceMgr;
    private CurveScaler bodySizeControll;
    // for select and move around
    private Collider[] selectColliders;
    private RaycastColliderCamera raycastCamera;

    public AnimatorController animatorController { get { return _animatorMgr; } }
    public DonkuVoiceMgr voiceMgr { get { return _voiceMgr; } }

    void Awake()
    {
        // init compoents
        _voiceMgr = GetComponent<DonkuVoiceMgr>();
        _emojiAnimation = GetComponent<EmojiAnimation>();
        _animatorMgr = GetComponent<AnimatorController>();

        // register the events
        _animatorMgr.OnAnimatorClipChanged += _animatorClipChanged;

        // CurveScaler is looked for on the child named model first, then on this object; it may
        // stay null, and every later use checks it first.
        bodySizeControll = GetComp<CurveScaler>("model");
        if (!bodySizeControll)
        {
            bodySizeControll = this.GetComponent<CurveScaler>();
        }
    }

    void Start()
    {
        var bubble = Helper.DeepFindChild(transform, "BubbleParticleHandler");
        if(bubble != null)
        {
            selectColliders = bubble.GetComponentsInChildren<Collider>();
        }
        else
        {
            // An empty array makes the register and unregister loops run zero times when no bubble
            // child exists.
            selectColliders = new Collider[0];
        }

        GameWorld world = GameWorld.Instance;
        if (world != null)
        {
            raycastCamera = world.mainCamera.GetComponent<RaycastColliderCamera>();
            world.OnCurrentPetChanged += OnChangePet;
        }
        else
        {
            PlayerDataManager.Instance.PlayerData.OnPetChanged += OnChangePet;
        }

        if (raycastCamera)
        {
            foreach (Collider col in selectColliders)
            {
                raycastCamera.RegisterTarget(col, OnHit);
            }
        }
    }

    private TouchHandledState OnHit(RaycastHit hit, int touchId, TouchState touchState)
    {
        // Masking keeps only the normal touch state bits, so only the start of a touch can select;
        // every other state returns NonBlocked.
        if ((touchState & TouchState.NormalStateMask) != TouchState.StartTouch)
        {
            return TouchHandledState.NonBlocked;
        }

        // <! client will change the current pet
        PlayerData player = PlayerDataManager.Instance.PlayerData;
        // Tapping the pet that is already current changes nothing and returns NonBlocked.
        if (player.CurrentPet == _pet)
        {
            return TouchHandledState.NonBlocked;
        }


        GameWorld world = GameWorld.Instance;
        if (world != null)
        {
            if (world.CurGameMode == GameWorld.GameMode.kGameModeFarm)
            {
                world.ChangeDonku(this);
            }
        }
        else
        {
            player.CurrentPetID = _pet.UID;
        }

        // Handled is returned in every remaining case, including a world that is not in farm mode,
        // where nothing changes.
        return TouchHandledState.Handled;
    }

    private void OnChangePet(McPet pet)
    {
        UpdateCamera();
    }

    private void OnChangePet(RuntimeDonku donku)
    {
        UpdateCamera();
    }

    private void UpdateCamera()
    {
    }

    /// <summary>
    /// Does nothing unless requireAI is set; the behavior is enabled and given the animator and
    /// voice manager only when GetOrAddComponent reports a result other than HadExist.
    /// </summary>
    private void InitBehavior()
    {
        if(requireAI)
        {
            if (Helper.GetOrAddComponent<DonkuCommonBehavior>(gameObject, ref commonBeahavior) != Helper.GetAddComponentReslut.HadExist)
            {
                commonBeahavior.enabled = true;
                commonBeahavior.setAnimatorController(_animatorMgr);
                commonBeahavior.SetVoiceMgr(_voiceMgr);
            }
        }
    }

    /// <summary>
    /// With requireAI false, InitBehavior never assigns the field, so this returns null.
    /// </summary>
    public DonkuCommonBehavior DisplayNew
    {
        get
        {
            InitBehavior();
            return this.commonBeahavior;
        }
    }

	private void OnEmojiChanged(McPetDef.DonkuEmojiFlag flag)
    {
        _emojiAnimation.SetEmojiState(flag);

        // Voice plays only outside exercise (ExerciseId 0 or below) and only in MainGameScene; the
        // emoji state above changes regardless.
        if (PetData.ExerciseId <= 0 && SceneManager.Instance.getCurrentScene().Equals("MainGameScene"))
        {
            _voiceMgr.PlayVoiceByEmoji(flag);
        }
    }

    /// <summary>
    /// pet must be non-null, since its events are subscribed without a check.
    /// </summary>
    public void setPet(McPet pet)
    {
        if (_pet != null)
        {
            _pet.OnPoo -= _onPoo;
            _pet.OnUpdate -= _onPropertyValueChange;
            _pet.OnEmojiChanged -= OnEmojiChanged;
        }

        _pet = pet;

        // Handlers are attached before the forced XP update below, so _onPropertyValueChange runs
        // once and sizes the body from Obesity right away.
        _pet.OnPoo += _onPoo;
        _pet.OnUpdate += _onPropertyValueChange;
        _pet.OnEmojiChanged += OnEmojiChanged;

        // HACK: update the level fore init the animator size
        _pet.TriggerUpdateEvent(McPetDef.UpdatedProperty.XP, null);

        // handle first, and clear
        HandleQueuedPooEvents();

        // init AI
        if (requireAI)
        {
            InitBehavior();
            commonBeahavior.EatHeight = pet.McPetStaticData.EatOffset;
            commonBeahavior.MouthFrontOffset = pet.McPetStaticData.MouthOffset;
            commonBeahavior.MoveSpeed = pet.McPetStaticData.MoveSpeed;

            commonBeahavior.currentPet = _pet;
            commonBeahavior.displayDirty(_pet.IsDirty);
        }

        // try to init animator by pet.
        _emojiAnimation.setFENSALIXAnimation(pet.McPetStaticData.BaseEmojiAnimation);

        if (bodySizeControll)
        {
            bodySizeControll.UpdateValues(pet.Obesity);
        }
    }

    private void HandleQueuedPooEvents()
    {
        // Replays the pet's count of unhandled poo events, each at a random spot, then zeroes the
        // counter: 3 pending events give three GameWorld.Poo(null) calls.
        for (int i = 0; i < _pet.UnhandledPooEvents; i++)
        {
            _onPoo(true);
        }

        _pet.ResetUnhandledPooEventsCounter();
    }

	private void _onPoo(bool random)
    {
        // A null position is passed when random is requested or this component is inactive or
        // disabled; otherwise the model's current position is used.
        GameWorld.Poo(random || !this.isActiveAndEnabled ? (Vector3?)null : transform.position);
    }

    public McPet PetData
    {
        get
        {
            return _pet;
        }
    }

    // call back when feed some food
    public void eatFood(Food food)
    {
        _pet.EatFood(food);
    }

    public void useFacility(Facility f)
    {
        _pet.UseFacility(f);
    }

    /*
	 *   show dirty animation /normal frame
	 */
    public void setDirty(bool v)
    {
        _animatorMgr.ChangeDirtyTexture(v);
    }

    /*
	 *  receive update info from the pet
	 */
    public void _onPropertyValueChange(McPetDef.UpdatedProperty key, System.Collections.Generic.Dictionary<string, object> datas)
    {
        // Only the Dirty key swaps the texture, but the body size refreshes on every update key.
        switch (key)
        {
            case McPetDef.UpdatedProperty.Dirty:
                setDirty(_pet.IsDirty);
                break;
        }

        if (bodySizeControll)
        {
            bodySizeControll.UpdateValues(_pet.Obesity);
        }
    }
    /*
     * as long as animation changed , receive change & trigger change for emoji
     */

    public void _animatorClipChanged(AnimatorClipInfo info)
    {
        string emojiName = _emojiAnimation.getAnimationEmojiName(info);
        // An empty name means the clip has no emoji, and then snoring and voice are left
        // unchanged.
        if (emojiName.Length > 0)
        {
            _emojiAnimation.playEmojiWithName(emojiName, info.clip.length);

            if (_pet.IsSleeped)
            {
                McAppController.instance.SEManager.LoopSE("snoring");
            }
            else
            {
                McAppController.instance.SEManager.StopSE("snoring");
            }

            PlayVoice(emojiName);
        }
    }

    private void PlayVoice(string aniName)
    {
        // Same exercise and scene gating as OnEmojiChanged.
        if (PetData.ExerciseId > 0 || !SceneManager.Instance.getCurrentScene().Equals("MainGameScene"))
        {
            return;
        }

        _voiceMgr.PlayVoiceByAnimation(aniName);

        PlayVoiceByEmoji();
    }

    private void PlayVoiceByEmoji()
    {
        // Priority is sleep (silent), then angry, upset and happy, with normal as the fallback.
        if (_pet.IsSleeped)
        {
            return;
        }
        else if (_pet.IsAngry)
        {
            _voiceMgr.PlayVoiceByEmoji(McPetDef.DonkuEmojiFlag.kEmoji_annoy);
        }
        else if (_pet.IsUpset)
        {
            _voiceMgr.PlayVoiceByEmoji(McPetDef.DonkuEmojiFlag.kEmoji_sad);
        }
        else if (_pet.IsHappy)
        {
            _voiceMgr.PlayVoiceByEmoji(McPetDef.DonkuEmojiFlag.kEmoji_Blink);
        }
        else
        {
            _voiceMgr.PlayVoiceByEmoji(McPetDef.DonkuEmojiFlag.kEmoji_normal);
        }
    }

    void OnDestroy()
    {
        // Mirrors the subscriptions made in setPet, Awake and Start.
        if (_pet != null)
        {
            _pet.OnUpdate -= _onPropertyValueChange;
            _pet.OnPoo -= _onPoo;
            _pet.OnEmojiChanged -= OnEmojiChanged;
        }
        // unregister the events
        if(_animatorMgr != null)
            _animatorMgr.OnAnimatorClipChanged -= _animatorClipChanged;

        if (raycastCamera)
        {
            foreach (Collider col in selectColliders)
            {
                raycastCamera.UnregisterTarget(col);
            }
        }

        GameWorld world = GameWorld.Instance;
        if (world != null)
        {
            world.OnCurrentPetChanged -= OnChangePet;
        }
        else
        {
            PlayerDataManager.Instance.PlayerData.OnPetChanged -= OnChangePet;
        }
    }

    public Transform CameraTargetLocator
    {
        get
        {
            // Falls back to this object's transform when no locator was assigned, and keeps it for
            // later calls.
            if (!locator)
            {
                locator = transform;
            }
            return locator;
        }
    }

    public void startBehavior()
    {
        if (!requireAI)
        {
            return;
        }

        InitBehavior();
        // _ignoreEmotion is cleared before resuming; pauseBehavior leaves that flag unchanged.
        this.commonBeahavior._ignoreEmotion = false;
        this.commonBeahavior.resume();
    }

    public void pauseBehavior()
    {
        if (!requireAI)
        {
            return;
        }

        InitBehavior();
        this.commonBeahavior.pause();
        
    }

    public float calculateDistance(Vector3 pos)
    {
        return Vector3.Distance(pos, transform.position);
    }

    public void OnCaress(bool isCaress)
    {
        // Blink may override the emoji only while no caress is in progress.
        _emojiAnimation.CanOverrideBlink = ! isCaress;
    }

    /// <summary>
    /// Serialized switch gating all behavior setup; when false, startBehavior, pauseBehavior and
    /// InitBehavior return without doing anything.
    /// </summary>
    public bool requireAI;
}
