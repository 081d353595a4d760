/*
 * Runs the fishing spot. Use and OnUse switch the game into fishing mode and register this object
 * as the camera's lerp handler. While IsUsing is true, Update runs a timed loop: wait a random
 * time, play "Caught", pull for 2.25 seconds, draw a weighted random catch, show it for 5 seconds,
 * then throw again. OnReset ends the loop and returns to farm mode.
 */
using System;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FishHandler : FarmFacilityHandler, ICameraLerpHandler
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so Instance is null when no fishing spot is alive.
	/// </summary>
	private static FishHandler instance;
	[SerializeField]
	private RectTransform rectMoney;
	public Transform cameraLocator;
	public SpriteRenderer itemSpriteRenderer;
	public Transform fishingLocator;
	public GameWorld.GameMode gameMode = GameWorld.GameMode.kGameModeFishing;
	public float focalLength = 3f;

	// 현재 진행중인 펫
	private McPet playingPet;

	// 낚시가 감지되는 시간
	private DateTime fishedTime;
	// 물고기를 잡아당기는 시간
	private DateTime catchedEndTime;
	// 잡은 물고기를 보여주는 시간
	private DateTime shownEndTime;

	// 잡은 물고기를 낚시대에서 당겼는지 여부
	private bool isCatched;
	// 잡은 물고기를 보여주고 있는지 여부
	private bool isShown;

	private CameraLerp cameraLerp;
	private DonkuNormalCamera donkuCamera;

	public static FishHandler Instance
	{
		get { return instance; }
	}

	private CameraLerp CameraLerp
	{
		get
		{
			// Fetched lazily from the main camera and cached. It stays null while there is no
			// GameWorld.
			if(!cameraLerp && GameWorld)
			{
				cameraLerp = GameWorld.mainCamera.GetComponent<CameraLerp>();
			}

			return cameraLerp;
		}
	}

	private DonkuNormalCamera DonkuCamera
	{
		get
		{
			if (!donkuCamera && GameWorld)
			{
				donkuCamera = GameWorld.mainCamera.GetComponent<DonkuNormalCamera>();
			}

			return donkuCamera;
		}
	}

	public Vector3 Aim
	{
		get
		{
			// Outside FISHING_IDLE, the camera aims at the normal camera's target, or at this
			// facility if there is none. While idle, it aims focalLength units ahead of
			// cameraLocator.
			if (GameWorld.Pet.DisplayNew.State != DonkuCommonBehavior.BehaviorState.FISHING_IDLE)
			{
				return DonkuCamera.target? donkuCamera.target.position : transform.position;
			}
			else
			{
				return cameraLocator.position + cameraLocator.forward * focalLength;
			}
		}
	}

	public Vector3 TargetPosition
	{
		get { return cameraLocator.position; }
	}

	public Quaternion TargetRotation
	{
		get { return Quaternion.LookRotation(Aim - TargetPosition, Vector3.up); }
	}

	public bool LerpByAim
	{
		get { return true; }
	}

	public void Reset()
	{

	}

	protected override bool Use()
	{
		if (!CheckDependency())
		{
			return false;
		}

		// Stored before the selection check; Update uses this pet's growth state for the catch
		// odds.
		playingPet = PlayerDataManager.Instance.PlayerData.CurrentPet;
		if (GameWorld.didSelectedFacility(this, triggerMin, triggerMax, true))
		{
			SetCamera();

			GameWorld.CurGameMode = gameMode;
			return true;
		}
		return false;
	}

	public override void OnUse(DonkuCommonBehavior donku)
	{
		base.OnUse(donku);
		SetCamera();
		if (GameWorld.CurGameMode != gameMode)
		{
			GameWorld.CurGameMode = gameMode;
		}

		InitNextFishingTime();
		IsUsing = true;

		AnalyticsManager.LogAC("PLAYER_USE_FISHING", 1.ToString());
		AnalyticsManager.Log("PLAYER_USE_FISHING", 1.ToString());
	}

	private void SetCamera()
	{
		CameraLerp cameraLerp = this.CameraLerp;
		if (cameraLerp != null)
		{
			cameraLerp.RegisterHandler((int)gameMode, this);
		}
	}

	public override void OnReset(DonkuCommonBehavior donku)
	{
		base.OnReset(donku);
		GameWorld.CurGameMode = GameWorld.GameMode.kGameModeFarm;

		// Clearing the pending Caught and Throw triggers stops them from firing after the Reset
		// animation.
		facilityAnimator.ResetTrigger("Caught");
		facilityAnimator.ResetTrigger("Throw");
		facilityAnimator.SetTrigger("Reset");
		itemSpriteRenderer.enabled = false;
		IsUsing = false;
		rectMoney.gameObject.SetActive(false);
	}

	public override bool IsUsing
	{
		get { return isUsing; }
		protected set
		{
			if (isUsing == value)
			{
				return;
			}
			isUsing = value;
			// Disabling the collider while in use keeps the spot out of collider hits until
			// IsUsing goes false again.
			GetComponent<Collider>().enabled = !value;
		}
	}

	protected override void OnRequireDependencyPopup(int templateId)
	{
		base.OnRequireDependencyPopup(templateId);
	}

	private void Update()
	{
		if (!isUsing)
		{
			return;
		}

		DateTime now = DateTime.UtcNow;

		// Phases are checked in the order show, pull, wait. Each phase clears its flag or pushes
		// its end time to DateTime.MaxValue, so it fires only once.
		if (isShown)
		{
			if (now >= shownEndTime)
			{
				isCatched = false;
				isShown = false;

				facilityAnimator.SetTrigger("Throw");
				itemSpriteRenderer.enabled = false;
				InitNextFishingTime();
			}
		}
		else if (isCatched)
		{
			if (now >= catchedEndTime)
			{
				catchedEndTime = DateTime.MaxValue;

				shownEndTime = now + TimeSpanAccurate.FromSecond(5);
				isShown = true;

				// The wait started here is restarted when the show ends, so the next bite is timed
				// from that moment.
				InitNextFishingTime();

				var allFishItems = StaticDataManager.Instance.GetAllFishItem();

				// Weighted draw: with probabilities 1 and 3 the total is 4. A dice of 2.5 passes
				// the first item (sum 1) and stops at the second (sum 4). If rounding leaves the
				// dice above every sum, the last item is kept.
				float dice =  UnityEngine.Random.value * allFishItems.Sum((d) => d.GetProb(playingPet.growthState));
				float sum = 0;
				FishItemData result = null;
				foreach(var d in allFishItems)
				{
					result = d;
					sum += d.GetProb(playingPet.growthState);
					if(sum >= dice)
					{
						break;
                    }
                }

				itemSpriteRenderer.enabled = true;
				itemSpriteRenderer.sprite = CCSpriteController.Instance.getSpriteByName(McUtils.GetItemSpriteName(result.itemId));
				// Item 118 grants nothing. Item 82 adds one to Money and plays the popup instead
				// of going into the inventory.
				if (result.itemId != 118)
				{
					if (result.itemId == 82)
					{
						PlayerDataManager.Instance.PlayerData.Money = PlayerDataManager.Instance.PlayerData.Money + 1;
						if(rectMoney != null)
                        {
							var moneyCan = rectMoney.GetComponent<CanvasGroup>();
							// After 0.5 s, the popup resets its alpha and position, rises to y 4
							// over 1 s, then hides. The fade starts 0.6 s in and lasts 0.4 s, so
							// it ends with the rise.
							DOVirtual.DelayedCall(0.5f, () => {
								moneyCan.alpha = 1;
								rectMoney.gameObject.SetActive(true);
								rectMoney.anchoredPosition3D = new Vector3(-1, 1.7f, 1.2f);
								rectMoney.DOAnchorPosY(4, 1).OnComplete(() => {
									rectMoney.gameObject.SetActive(false);
								});
								moneyCan.DOFade(0, 0.4f).SetDelay(0.6f);
							});
						}
					}
					else
					{
						PlayerInventory.Instance.AddItem(result.itemId, 1);
					}
				}
			}
		}
		else if (now >= fishedTime)
		{
			fishedTime = DateTime.MaxValue;
			facilityAnimator.SetTrigger("Caught");
			catchedEndTime = now + TimeSpanAccurate.FromSecond(2.25);
			isCatched = true;
		}
	}

	private void InitNextFishingTime()
	{
		float min = GDSetting.datas.GetOrDefault("FISHING_TIME_MIN", float.MaxValue);
		float max = GDSetting.datas.GetOrDefault("FISHING_TIME_MAX", float.MaxValue);
		fishedTime = DateTime.UtcNow.Add(TimeSpanAccurate.FromSecond(UnityEngine.Random.Range(min, max)));
	}

	protected override void Awake()
	{
		base.Awake();
		instance = this;

		rectMoney.gameObject.SetActive(false);
		rectMoney.GetComp<Image>("Image").sprite = CCSpriteController.Instance.getSpriteByName("sp002");
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		instance = null;
		
	}
}
