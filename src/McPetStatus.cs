/*
 * Shows the current pet's status badge: its icon, level text, a progress ring, a fat marker and a
 * sliding state icon for exercise or sleep. Start draws the current pet and subscribes to the
 * player's pet-change event. Each change moves the exercise-start and exercise-done handlers to
 * the new pet and redraws. DoChangePetIcon is the single redraw path, and it ignores calls for any
 * pet other than the current one. The state icon slides between two anchor positions under one
 * tracked tween. OnDestroy removes the particle, the tween and the pet-change subscription.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class McPetStatus : FensalixBase
{

    Image imgCenterProgress;

	public delegate void OnClickDelegate( FensalixBase b);
	public OnClickDelegate onclickDelegate;
	public delegate void OnLongPressDelegate( FensalixBase b);
	public OnLongPressDelegate onLongPressDelegate;

    private Image imgPetIcon;
    private Image imgFat;
    private Image imgPetState;
    private GameObject growthParticle;
    private Text txtLv;
    private RectTransform tranPetState;
    private Tweener petStateTween;
    /// <summary>
    /// Pet that currently holds this badge's exercise handlers, kept so the handlers can be
    /// detached from that same pet after the current pet changes.
    /// </summary>
    private McPet subscribedPet;
    private bool activePetIcon = true;

    /// <summary>
    /// Anchored positions the state icon slides to: out to (65, -65) when shown, back to (26, -26)
    /// when hidden.
    /// </summary>
    private Vector3 showPetStatePos = new Vector3(65f, -65f, 0f);
    private Vector3 hidePetStatePos = new Vector3(26f, -26f, 0f);



    public override void Awake()
	{
		base.Awake();

		addTouchEvent( new FensalixLongPressHandler());			
		addTouchEvent( new FensalixClickHandler());	

        imgCenterProgress = GetComp<Image>("CenterProgress");
        imgPetIcon = ShortCut.GetComp<Image>(transform, "PetIconOverlay");

        txtLv = GetComp<Text>("txtLv");
        imgFat = GetComp<Image>("imgFat");
        imgPetState = GetComp<Image>("petStateBg/petState");
        tranPetState = GetComp<RectTransform>("petStateBg");

        // The fat marker starts hidden until a redraw finds a BMI above 30.
        imgFat.gameObject.SetActive(false);


    }

	public override void Start()
	{
		base.Start();

        OnCurrentPetChanged(PlayerDataManager.Instance.PlayerData.CurrentPet);
        PlayerDataManager.Instance.PlayerData.OnPetChanged += OnCurrentPetChanged;
        // OnCurrentPetChanged has already subscribed the current pet, so unregistering first
        // leaves one pair of handlers on it rather than two.
        UnregisterExerciseEvent();
        RegisterExerciseEvent();
    }

    private void RegisterExerciseEvent()
    {
        subscribedPet = PlayerDataManager.Instance.PlayerData.CurrentPet;
        subscribedPet.OnExerciseStart += DoChangePetIcon;
        subscribedPet.OnExerciseDone += DisablePetStateIcon;
    }

    private void UnregisterExerciseEvent()
    {
        if (subscribedPet == null)
            return;
        subscribedPet.OnExerciseStart -= DoChangePetIcon;
        subscribedPet.OnExerciseDone -= DisablePetStateIcon;
    }

    private void OnCurrentPetChanged(McPet currentPet)
    {
        UnregisterExerciseEvent();
        RegisterExerciseEvent();
        ActivePetIcon(!currentPet.IsSleeped);
        setPetIcon(currentPet.UID);
    }

    public override void Update()
	{
		base.Update();
    }

	public override void FensalixOnLongPressDelegate( FensalixBase b)
	{
		if( onLongPressDelegate != null)
		{
			onLongPressDelegate(this);
		}
	}
	
	public override void FensalixOnClickDelegate( FensalixBase b)
	{
		if( onclickDelegate != null)
		{
			onclickDelegate(this);
		}
	}


    public override void FensalixOnDoubleClickDelegate( FensalixBase b)
	{
	}

	
	/// <summary>
	/// Sets the level text and tweens the ring's fill amount to value over 0.3 s; Image fill amount
	/// runs from 0 to 1, so 0.5 fills half the ring.
	/// </summary>
	public void setGrownthState( int lv, float value, DonkuUIDef.UI_MODE uiMode)
    {
        txtLv.text = lv.ToString();
        imgCenterProgress.DOFillAmount(value, 0.3f);
    }

    public void ActivePetIcon(bool b)
    {
        // Redraws from whichever pet is current, looked up fresh from the player data.
        McPet pet = PlayerDataManager.Instance.PlayerData.CurrentPet;
        DoChangePetIcon(pet);
    }

    private void DoChangePetIcon(McPet pet)
    {
        // Exercise events can arrive from a pet that is no longer current; those calls return
        // without touching the badge.
        if (pet != PlayerDataManager.Instance.PlayerData.CurrentPet)
            return;

        if (txtLv != null)
        {
            txtLv.gameObject.SetActive(activePetIcon);
        }

        if (imgFat != null)
        {
            // BMI comes from the pet's weight and height; only a value strictly above 30 shows the
            // marker, so exactly 30 keeps it hidden.
            float bmi = Utils.calculateBMI(pet.Weight, pet.Height);
            if (bmi > 30)
            {
                imgFat.gameObject.SetActive(true);
            }
            else
            {
                imgFat.gameObject.SetActive(false);
            }
        }
        
        if (imgPetState != null)
        {
            // An exercise in progress takes priority over sleep; the sprite name is derived from
            // the exercise item id, with a fixed fallback sprite when that lookup returns null.
            if (pet.ExerciseId > 0)
            {
                Sprite temp = CCSpriteController.Instance.getSpriteByName(McUtils.GetItemSpriteName(pet.ExerciseId));
                if (temp == null)
                {
                    temp = CCSpriteController.Instance.getSpriteByName("sp007");
                }
                imgPetState.sprite = temp;
                EnablePetStateIcon();
            }
            else if (pet.IsSleeped)
            {
                imgPetState.sprite = Resources.Load<Sprite>("UI/UI03_home/ui_home_status_sleep2");
                EnablePetStateIcon();
            }
            else
            {
                // Neither exercising nor asleep, so the icon slides back to its hidden position.
                DisablePetStateIcon(pet);
            }
        }
    }

    private void EnablePetStateIcon()
    {
        // Killing the running tween first stops a show and a hide from moving the same anchor at
        // once.
        if (petStateTween != null)
            petStateTween.Kill();

        petStateTween = tranPetState.DOAnchorPos3D(showPetStatePos, 0.3f);
    }

    /// <summary>
    /// Takes the pet so it can also be attached directly as the exercise-done handler.
    /// </summary>
    private void DisablePetStateIcon(McPet pet)
    {
        if (petStateTween != null)
            petStateTween.Kill();

        petStateTween = tranPetState.DOAnchorPos3D(hidePetStatePos, 0.3f);
    }

    private void PlayGrowthEff()
    {
        // The first call spawns the particle at this badge's screen position as seen by the
        // UICamera and caches it when the spawn callback returns; later calls refresh the cached
        // particle instead.
        if (growthParticle == null)
        {
            //new particle
            GameObject UICamera = GameObject.Find("UICamera");
            Camera cam = UICamera.GetComponent<Camera>();
            UiParticleMgr.instance.ShowParticle("Particle/eff_evolu_ui", cam.WorldToScreenPoint(this.transform.position), null, value => {
                growthParticle = value.gameObject;
            });
        }
        else
        {
            growthParticle.GetComponent<UiParticleGrowth>().RefreshGrowth();
        }
    }

    public void DestroyGrowthEff()
    {
        if (growthParticle != null)
        {
            Destroy(growthParticle);
        }
        // Cleared even when nothing was destroyed, so the next PlayGrowthEff spawns a fresh
        // particle.
        growthParticle = null;
    }

    private void OnDestroy()
    {
        if (growthParticle != null)
        {
            Destroy(growthParticle);
        }

        if (petStateTween != null)
            petStateTween.Kill();

        // Detaches from the player data so pet changes no longer reach this destroyed badge.
        PlayerDataManager.Instance.PlayerData.OnPetChanged -= OnCurrentPetChanged;
    }

    /// <summary>
    /// ペットの(img)を設定
    /// </summary>
    public void setPetIcon(int id)
    {
        McPet pet = PlayerDataManager.Instance.PlayerData.GetPetByID(id);
        // The sprite name is the model's prefab name plus "_tennis"; a prefab named "cat" gives
        // "cat_tennis".
        McPetData texture =  StaticDataManager.Instance.getPetModelTexture(pet.PID);
        string sp_suffix = texture.PrefabName + "_tennis";
        Sprite sp = CCSpriteController.Instance.getSpriteByName(sp_suffix);
        imgPetIcon.sprite = sp;
        imgPetIcon.preserveAspect = true;
    }
}
