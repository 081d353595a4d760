/*
 * Runs the milk-feeding minigame in three stages kept in _curMode. In Heat, fast horizontal drags
 * tilt the big bottle and fill a temperature timer. After 2.5 seconds of such dragging the big
 * bottle hides and Feed begins. Once the pet stands in front of the player, Update switches to
 * AutoFeed, attaches a 3D bottle to the pet and drains _milkAmount every frame until the pet has
 * eaten and the milk is empty, then leaves through back. InitFeedMilk, reached through reset, must
 * run first because it picks up the pet every later step uses.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FeedMilkLayer : DonkuSubLayer
{
	public enum MilkMode
	{
		Heat,
		Feed,
		AutoFeed
	}

	/// <summary>
	/// Seconds of feeding that take _milkAmount from 1 to 0.
	/// </summary>
	private const float TOTAL_MILK_TIME = 8f;

	/// <summary>
	/// Seconds of fast dragging needed to finish the Heat stage.
	/// </summary>
	private const float TEMPERATURE_TIME = 2.5f;

	private const float SHAKE_ANGLE_MIN = -30f;

	private const float SHAKE_ANGLE_MAX = 30f;

	/// <summary>
	/// Value given to _coolDownTime when a Heat drag is released before heating ends.
	/// </summary>
	private const float COOLDOWN_TIME = 4f;

	private const float MilkOffset = 10f;

	private Transform milkParticle;

	private UICustomButtonBase btnBack;

	private RuntimeDonku curPet;

	private MilkMode _curMode;

	private bool _feedingMilk;

	private bool _isHitDonkuObj;

	private bool _alreadyFeedMilk;

	/// <summary>
	/// Seconds spent feeding so far. _milkAmount is derived from it.
	/// </summary>
	private float _feedTime;

	/// <summary>
	/// Seconds of counted shaking, from 0 up to TEMPERATURE_TIME.
	/// </summary>
	private float _curTempTime;

	private float _coolDownTime;

	private RectTransform rectFeedBottle;

	private RectTransform rectBigMilk;

	private RectTransform rectRemainMilk;

	private Image imgMilkSmall;

	private Image imgTemperate;

	private Image imgMilkBig;

	private Image imgMilkRemain;

	[SerializeField]
	private bool autoFeedOn = true;

	private bool _shakeEnd;

	private Image _imgAutoFeedMilk;

	private GameObject _autoMilk;

	/// <summary>
	/// Fraction of milk left, from 1 (full) to 0 (empty). It drives every milk fill image.
	/// </summary>
	private float _milkAmount = 1f;

	private Vector2 lastTouchPos = default(Vector2);

	private bool _coolingDown = true;

	public bool AlreadyFeedMilk => _alreadyFeedMilk;

	public bool FeedingMilk => _feedingMilk;

	public float CurrentMilk => _milkAmount;

	/// <summary>
	/// Finds the UI parts by child path under this layer. The back button leaves the minigame
	/// through back.
	/// </summary>
	private void Awake()
	{
		base.Awake();
		btnBack = ShortCut.GetComp<UICustomButtonBase>(base.transform, "backBtn");
		btnBack.SetOnClickCallback(delegate
		{
			back();
		});
		rectBigMilk = ShortCut.GetComp<RectTransform>(base.transform, "bigMilk");
		imgTemperate = ShortCut.GetComp<Image>(base.transform, "bigMilk/bg/temperature");
		imgMilkBig = ShortCut.GetComp<Image>(base.transform, "bigMilk/milk");
		rectFeedBottle = ShortCut.GetComp<RectTransform>(base.transform, "feedBottle");
		imgMilkSmall = ShortCut.GetComp<Image>(rectFeedBottle, "Mask/milk");
		rectRemainMilk = ShortCut.GetComp<RectTransform>(base.transform, "remainMilk");
		imgMilkRemain = ShortCut.GetComp<Image>(base.transform, "remainMilk/mask/milk");
	}

	/// <summary>
	/// Loads and instantiates the milk particle synchronously. The show, hide and rotate helpers
	/// null-check it.
	/// </summary>
	private void Start()
	{
		CreateMilkParticle();
	}

	private IEnumerator loadMilk()
	{
		ResourceRequest request = Resources.LoadAsync("Prefab/Layer/MainGame/MilkParticle", typeof(Transform));
		while (!request.isDone)
		{
			yield return 0;
		}
		if (milkParticle == null)
		{
			milkParticle = UnityEngine.Object.Instantiate((Transform)request.asset);
			Debug.Log((milkParticle != null) ? "not null" : "null");
		}
	}

	/// <summary>
	/// Resets all minigame state to the Heat stage with a full bottle and a full red temperature
	/// bar. It registers the layer with the idle manager, flags the pet as being fed and stops it
	/// looking around. The bottle pivot set here matches the upright pose used in MilkFollowFinger.
	/// </summary>
	public void InitFeedMilk()
	{
		GameIdleMgr.instance.RegisterIdleHandler(this);
		_feedingMilk = false;
		_milkAmount = 1f;
		_feedTime = 0f;
		_alreadyFeedMilk = false;
		_curTempTime = 0f;
		_curMode = MilkMode.Heat;
		_shakeEnd = false;
		curPet = GameWorld.Instance.Pet;
		imgTemperate.fillAmount = 1f;
		ShowBigMilk();
		HideSmallMilk();
		curPet.DisplayNew.IsFeedMilk = true;
		curPet.animatorController.SetAnimatorConditionBool("dontLookAround", true);
		rectFeedBottle.pivot = new Vector2(1.67f, 0.72f);
		imgTemperate.color = new Color(1f, 53f / 255f, 53f / 255f);
	}

	private void CreateMilkParticle()
	{
		milkParticle = UnityEngine.Object.Instantiate((Transform)Resources.Load("Prefab/Layer/MainGame/MilkParticle", typeof(Transform)));
	}

	/// <summary>
	/// Called once per frame in AutoFeed. _milkAmount = (8 - _feedTime) / 8, so after 4 s it is
	/// 0.5, and at 8 s it is clamped to 0 and the drink sound stops. When it first falls below 0.2,
	/// after 6.4 s of feeding, item 76's food data is fed to the pet once, guarded by
	/// _alreadyFeedMilk.
	/// </summary>
	private void FeedMilk()
	{
		_feedingMilk = true;
		if (_milkAmount > 0f)
		{
			McAppController.instance.SEManager.PlaySE("drink");
			_feedTime += Time.deltaTime;
			_milkAmount = (TOTAL_MILK_TIME - _feedTime) / TOTAL_MILK_TIME;
			if (!curPet.PetData.IsFeedMilk)
			{
				curPet.PetData.IsFeedMilk = true;
			}
			if (_milkAmount <= 0f)
			{
				_milkAmount = 0f;
				curPet.PetData.IsFeedMilk = false;
				McAppController.instance.SEManager.StopSE("drink");
			}
		}
		if (_milkAmount < 0.2f && !_alreadyFeedMilk)
		{
			ItemData itemData = StaticDataManager.Instance.GetItemData(76);
			Food foodData = StaticDataManager.Instance.getFoodData(itemData.ID);
			curPet.eatFood(foodData);
			_alreadyFeedMilk = true;
		}
	}

	/// <summary>
	/// Any input resets the idle timer. If the game mode is no longer milk feeding, the minigame is
	/// abandoned through back.
	/// </summary>
	public override void DidReceivedInput(InputManager.InputControl control, Vector2 screenPos, Dictionary<string, object> data)
	{
		GameIdleMgr.instance.ResetTime(this);
		if (GameWorld.Instance.CurGameMode != GameWorld.GameMode.kGameModeFeedMilk)
		{
			curPet.PetData.IsFeedMilk = false;
			back();
			return;
		}
		switch (control)
		{
		case InputManager.InputControl.kInputTouchDown:
		{
			// Stores the start point so the first drag frame measures movement from here.
			lastTouchPos = screenPos;
			_isHitDonkuObj = false;
			_feedingMilk = false;
			_coolingDown = false;
			break;
		}
		case InputManager.InputControl.kInputDraging:
		{
			MilkMode curMode = _curMode;
			if (curMode == MilkMode.Heat)
			{
				// Only the Heat stage reacts to drags. Later stages are driven from Update.
				Vector2 deltaPos = CalculateDeltaPos(screenPos);
				ShakeMilk(deltaPos);
			}
			break;
		}
		case InputManager.InputControl.kInputReleaseTouch:
		{
			MilkMode curMode = _curMode;
			// A release during Heat records a cool-down of COOLDOWN_TIME. A release after the
			// shake has ended does nothing.
			if (curMode == MilkMode.Heat && !_shakeEnd)
			{
				_coolingDown = true;
				_coolDownTime = COOLDOWN_TIME;
			}
			break;
		}
		}
	}

	/// <summary>
	/// Casts a ray from a point 10 pixels above the touch against layer mask 256. It returns true
	/// only if the hit collider belongs to the pet's hierarchy.
	/// </summary>
	private bool IsTouchOnDonkuBody(Vector2 screenPos, RuntimeDonku curPet)
	{
		Ray ray = Camera.main.ScreenPointToRay(new Vector3(screenPos.x, screenPos.y + 10f, 0f));
		RaycastHit hitInfo = default(RaycastHit);
		if (Physics.Raycast(ray, out hitInfo, float.PositiveInfinity, 256) && hitInfo.collider.gameObject.transform.IsChildOf(curPet.gameObject.transform))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Resets the bottle tilt before showing it, so each round starts upright.
	/// </summary>
	private void ShowBigMilk()
	{
		RotateMilk(Quaternion.Euler(0f, 0f, 0f));
		rectBigMilk.gameObject.SetActive(true);
		if (milkParticle != null)
		{
			milkParticle.gameObject.SetActive(true);
		}
	}

	private void HideBigMilk()
	{
		rectBigMilk.gameObject.SetActive(false);
		if (milkParticle != null)
		{
			milkParticle.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Applies the same rotation to the milk image and to the particle, so the two tilt together.
	/// </summary>
	private void RotateMilk(Quaternion quat)
	{
		imgMilkBig.rectTransform.localRotation = quat;
		if (milkParticle != null)
		{
			milkParticle.localRotation = quat;
		}
	}

	/// <summary>
	/// deltaPos is a velocity in pixels per second, so slow drags under 50 px/s neither tilt nor
	/// heat. The x speed is clamped to ±2 screen widths, then mapped to 0..1 and then to -30..30
	/// degrees. For example, with a width of 1000 and a speed of 1000: 1000/4000 + 0.5 = 0.75,
	/// which gives 15 degrees. Only frames that pass the threshold add to _curTempTime.
	/// </summary>
	private void ShakeMilk(Vector2 deltaPos)
	{
		if (!(Mathf.Abs(deltaPos.x) < 50f))
		{
			McAppController.instance.SEManager.PlaySE("shake");
			float value = Compare.Clamp(deltaPos.x, -Screen.width * 2, Screen.width * 2);
			value /= Screen.width * 4f;
			value += 0.5f;
			Quaternion quaternion = Quaternion.Euler(0f, 0f, Mathf.Lerp(SHAKE_ANGLE_MIN, SHAKE_ANGLE_MAX, value));
			RotateMilk(quaternion);
			_curTempTime += Time.deltaTime;
			if (_curTempTime < TEMPERATURE_TIME)
			{
				UpdateTemperateBar();
				return;
			}
			// Clamping keeps the bar at its final value. _shakeEnd makes the switch to Feed happen
			// only once.
			_curTempTime = TEMPERATURE_TIME;
			UpdateTemperateBar();
			if (!_shakeEnd)
			{
				_shakeEnd = true;
				HideBigMilk();
				_curMode = MilkMode.Feed;
			}
		}
	}

	/// <summary>
	/// The fill falls from 1 to 0.5 as _curTempTime goes from 0 to 2.5, because of the extra
	/// halving. Each call starts a 0.3 s colour tween: red at 0.7 or above, yellow between 0.45 and
	/// 0.7, blue otherwise.
	/// </summary>
	private void UpdateTemperateBar()
	{
		imgTemperate.fillAmount = 1f - _curTempTime / 2f / TEMPERATURE_TIME;
		if (imgTemperate.fillAmount >= 0.7f)
		{
			imgTemperate.DOColor(new Color(1f, 53f / 255f, 53f / 255f), 0.3f);
		}
		else if (imgTemperate.fillAmount < 0.7f && imgTemperate.fillAmount > 0.45f)
		{
			imgTemperate.DOColor(new Color(1f, 234f / 255f, 68f / 255f), 0.3f);
		}
		else
		{
			imgTemperate.DOColor(new Color(66f / 255f, 145f / 255f, 1f), 0.3f);
		}
	}

	/// <summary>
	/// Divides the movement since the last event by the frame time to get a speed, then moves the
	/// reference point forward.
	/// </summary>
	private Vector2 CalculateDeltaPos(Vector2 screenPos)
	{
		Vector2 result = new Vector2((screenPos.x - lastTouchPos.x) / Time.deltaTime, (screenPos.y - lastTouchPos.y) / Time.deltaTime);
		lastTouchPos = screenPos;
		return result;
	}

	private void ShowMilkSmall()
	{
		imgMilkSmall.fillAmount = _milkAmount;
		imgMilkRemain.fillAmount = _milkAmount;
		rectFeedBottle.gameObject.SetActive(true);
		rectRemainMilk.gameObject.SetActive(true);
	}

	private void HideSmallMilk()
	{
		rectFeedBottle.gameObject.SetActive(false);
		rectRemainMilk.gameObject.SetActive(false);
	}

	/// <summary>
	/// Places the small bottle at the finger through the UI camera. While feeding, it tips to -110
	/// degrees and counter-rotates the milk image by +110 so the liquid stays level. Otherwise it
	/// uses -30/+30 and the upright pivot.
	/// </summary>
	private void MilkFollowFinger(Vector2 screenPos)
	{
		if (!(rectFeedBottle != null))
		{
			return;
		}
		rectFeedBottle.position = HomeLayer.uiCamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y + 10f, 0.4f));
		if (_feedingMilk)
		{
			rectFeedBottle.localRotation = Quaternion.Euler(0f, 0f, -110f);
			imgMilkSmall.fillAmount = _milkAmount;
			imgMilkRemain.fillAmount = _milkAmount;
			imgMilkSmall.rectTransform.localRotation = Quaternion.Euler(0f, 0f, 110f);
			rectFeedBottle.pivot = new Vector2(1f, 1.72f);
			return;
		}
		rectFeedBottle.localRotation = Quaternion.Euler(0f, 0f, -30f);
		imgMilkSmall.rectTransform.localRotation = Quaternion.Euler(0f, 0f, 30f);
		rectFeedBottle.pivot = new Vector2(1.67f, 0.72f);
	}

	private void Update()
	{
		// Switching to AutoFeed happens only when autoFeedOn is set and the pet is in front of the
		// player. Unregistering the idle handler stops idle handling from interrupting the
		// automatic feed.
		if (_curMode == MilkMode.AutoFeed)
		{
			AutoFeedMilkUpdate();
		}
		else if (_curMode == MilkMode.Feed && autoFeedOn && curPet.DisplayNew.State == DonkuCommonBehavior.BehaviorState.IN_FRONT_OF_PLAYER)
		{
			curPet.PetData.IsFeedMilk = true;
			_curMode = MilkMode.AutoFeed;
			HideSmallMilk();
			Create3dBottle();
			GameIdleMgr.instance.UnregisterIdleHandler();
		}
	}

	private void OnDestroy()
	{
		if (milkParticle != null)
		{
			UnityEngine.Object.Destroy(milkParticle.gameObject);
		}
	}

	/// <summary>
	/// Reset re-runs InitFeedMilk, so each opening of the layer starts a fresh Heat stage.
	/// </summary>
	public override void reset()
	{
		base.reset();
		InitFeedMilk();
	}

	public override void show()
	{
		base.show();
		Input.multiTouchEnabled = false;
	}

	/// <summary>
	/// Full exit: it clears both the display and data feeding flags, removes the bottles, returns
	/// to farm mode and drops the idle handler. dismiss does most of the same cleanup without
	/// changing the game mode, and also turns multi-touch back on.
	/// </summary>
	public override void back()
	{
		base.back();
		McAppController.instance.SEManager.StopSE("drink");
		CleanAutoMilk();
		HideBigMilk();
		HideSmallMilk();
		curPet.DisplayNew.IsFeedMilk = false;
		curPet.DisplayNew.IsCalled = false;
		curPet.PetData.IsFeedMilk = false;
		curPet.animatorController.SetAnimatorConditionBool("dontLookAround", false);
		GameWorld.Instance.CurGameMode = GameWorld.GameMode.kGameModeFarm;
		GameIdleMgr.instance.UnregisterIdleHandler();
	}

	public override void dismiss()
	{
		CleanAutoMilk();
		HideBigMilk();
		HideSmallMilk();
		Input.multiTouchEnabled = true;
		curPet.DisplayNew.IsFeedMilk = false;
		curPet.DisplayNew.IsCalled = false;
		curPet.animatorController.SetAnimatorConditionBool("dontLookAround", false);
		base.dismiss();
	}

	/// <summary>
	/// Attaches the bottle to the pet's locator child if one exists. Otherwise it uses the pet root
	/// with a fixed offset. In both cases the local yaw is set to 180 while the prefab's world x
	/// and z Euler angles are kept.
	/// </summary>
	private void Create3dBottle()
	{
		_autoMilk = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefab/MilkBottle"));
		Transform locator = Helper.DeepFindChild(curPet.transform, "Milk_Bottle_locator");
		if ((bool)locator)
		{
			_autoMilk.transform.SetParent(locator);
			_autoMilk.transform.localPosition = Vector3.zero;
			_autoMilk.transform.localRotation = Quaternion.Euler(_autoMilk.transform.rotation.eulerAngles.x, 180f, _autoMilk.transform.rotation.eulerAngles.z);
		}
		else
		{
			_autoMilk.transform.SetParent(curPet.transform);
			_autoMilk.transform.localPosition = new Vector3(0f, 0.044f, 0.25f);
			_autoMilk.transform.localRotation = Quaternion.Euler(_autoMilk.transform.rotation.eulerAngles.x, 180f, _autoMilk.transform.rotation.eulerAngles.z);
		}
		_imgAutoFeedMilk = ShortCut.GetComp<Image>(_autoMilk.transform, "imgMilk");
		_imgAutoFeedMilk.fillAmount = _milkAmount;
	}

	private void UpdateAutoMilkView()
	{
		_imgAutoFeedMilk.fillAmount = _milkAmount;
	}

	private void AutoFeedMilkUpdate()
	{
		FeedMilk();
		UpdateAutoMilkView();
		CheckMilkRemain();
	}

	/// <summary>
	/// The pet must have eaten and the milk must be empty before the layer closes, so draining to 0
	/// alone is not enough.
	/// </summary>
	private void CheckMilkRemain()
	{
		if (_milkAmount <= 0f && _alreadyFeedMilk)
		{
			CleanAutoMilk();
			back();
		}
	}

	private void CleanAutoMilk()
	{
		if ((bool)_autoMilk)
		{
			UnityEngine.Object.Destroy(_autoMilk);
		}
	}
}
