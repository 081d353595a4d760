/*
 * Moves one tennis player from a finger drag or from bot logic by driving a shadow Rigidbody2D,
 * not the visible transform: drags move the shadow, Update clamps it inside constraintedPosition,
 * and FixedUpdate copies its local position onto this transform. A touch starts a drag only on the
 * player's own screen half, and releasing there counts as a swing, opening a hit window
 * (hitBallDelay) during which FixedUpdate asks the game manager to hit the ball each physics step.
 * Bots ignore touches and run BotUpdate, which reuses StartDrag, DragToPosition and EndDrag. Spine
 * plays hit_a on drag start, hit_b on a swing, then idle.
 */
using System;
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class TennisPlayerControl : MonoBehaviour, ITouchHandler
{
	private const float HIT_BALL_CD = 0.2f;
	[SerializeField]
	private TennisGameManager gameManager;
	[SerializeField]
	private int playerId;
	[SerializeField]
	private Rect constraintedPosition;
	[SerializeField]
	private Rigidbody2D shadowRigidbody;
	[SerializeField]
	private Spine.Unity.SkeletonAnimation spineAnim;
	[SerializeField]
	private ParticleSystem onHitParticle;
	public bool isBot;
	[SerializeField]
	private TennisBotParameters botParameters;
	[NonSerialized]
	private Transform shadowTransform;
	[NonSerialized]
	private Collider2D collider;
	[NonSerialized]
	private bool isDragging;
	[NonSerialized]
	private int touchId;
	/// <summary>
	/// Seconds left in the hit window; while it is above zero, FixedUpdate tries a hit each physics
	/// step.
	/// </summary>
	[NonSerialized]
	private float hitBallDelay;
	[NonSerialized]
	private float angleError;
	[NonSerialized]
	private float cdAfterHitBall;
	[NonSerialized]
	private Vector2 screenSize;
	[NonSerialized]
	private Vector2 velocity;
	[NonSerialized]
	private Vector2 lerpDelta;
	[NonSerialized]
	private Vector2 previousNoise;
	[NonSerialized]
	private Vector3 initialPosition;
	[NonSerialized]
	private Vector3 startPosition;
	[NonSerialized]
	private Vector3 startTouchPosition;
	[NonSerialized]
	private Vector3 previousPosition;
	public string skin = string.Empty;

	private static readonly Plane projectedPlane = new Plane(Vector3.forward, 0);

	void ITouchHandler.HandleTouch(Vector3 screenPoint, int touchId, TouchState state)
	{
		if (this.isBot)
		{
			return;
		}
		// Before the game starts, any drag is dropped and StartTouch returns, so no drag can begin
		// and the rest of the method has no effect.
		if (!this.gameManager.GameStarted)
		{
			this.isDragging = false;
			switch (state)
			{
			case TouchState.StartTouch:
				return;
			case TouchState.Touching:
				state = TouchState.EndTouch;
				break;
			}
		}
		float value = Mathf.InverseLerp(0f, this.screenSize.y, screenPoint.y);
		// True on this player's half: the upper half for player 1 and the lower half for player 2,
		// since screen y grows upward.
		bool flag = (value > 0.5f && this.playerId == 1) || (value < 0.5f && this.playerId == 2);
		if (flag && state == TouchState.StartTouch && !this.isDragging)
		{
			this.touchId = touchId;
			this.isDragging = true;
		}
		if (this.isDragging && this.touchId == touchId)
		{
			bool flag2 = false;
			Vector3 vector;
			if (!Helper.GetIntersectionPoint(this.gameManager.RaycastCamera.Camera.ScreenPointToRay(screenPoint), projectedPlane, out vector))
			{
				return;
			}
			switch (state)
			{
			case TouchState.StartTouch:
				this.previousPosition = (this.startTouchPosition = vector);
				this.startPosition = base.transform.localPosition;
				this.StartDrag();
				break;
			case TouchState.Touching:
				// Sliding off the player's own half ends the drag early with flag false, so it
				// does not count as a swing.
				if (!flag)
				{
					flag2 = true;
				}
				else
				{
					this.DragToPosition((Vector2)(vector - this.previousPosition));
					this.previousPosition = vector;
				}
				break;
			case TouchState.EndTouch:
				flag2 = true;
				break;
			}
			if (flag2)
			{
				this.EndDrag(flag);
			}
		}
	}

	private void Start()
	{
		this.initialPosition = base.transform.position;
		this.collider = base.GetComponent<Collider2D>();
		this.shadowTransform = this.shadowRigidbody.transform;
		this.screenSize = new Vector2(Screen.width, Screen.height);
		TouchInputReceiver.Register(this);
		this.spineAnim.skeletonDataAsset = AAssetBundleController.Instance.GetBundleAsset<Spine.Unity.SkeletonDataAsset>("spine_assets", "skeleton_SkeletonData");
		this.spineAnim.skeletonDataAsset.Reset();
		this.spineAnim.Initialize(true);
		this.spineAnim.state.End += this.StateEnd;
		this.spineAnim.loop = true;
		this.spineAnim.AnimationName = "idle";
		this.spineAnim.GetComponent<Renderer>().sortingOrder = 1;
		if (string.IsNullOrEmpty(this.skin))
		{
			this.RandomChar();
		}
		else
		{
			this.SetSpineSkin(this.skin);
		}
	}

	public void RandomChar()
	{
		var skins = this.spineAnim.skeleton.Data.Skins.Items;
		// The integer max is exclusive, so the first skin is never chosen; with 4 skins the index
		// is 1, 2 or 3.
		int index = UnityEngine.Random.Range(1, skins.Length);
		this.SetSpineSkin(skins[index].name);
	}

	private void OnDestroy()
	{
		TouchInputReceiver.Unregister(this);
		if (this.spineAnim)
		{
			this.spineAnim.state.End -= this.StateEnd;
		}
	}

	private void FixedUpdate()
	{
		base.transform.localPosition = this.shadowTransform.localPosition;
		if (this.hitBallDelay > 0)
		{
			// Each step passes the shadow's speed. Success closes the window and plays the
			// particle at the ball; failure shortens the window, e.g. a 0.3 s window with 0.02 s
			// steps allows 15 tries.
			if (this.gameManager.HitBall(this.playerId, this.collider, (Vector2)base.transform.position, this.shadowRigidbody.velocity.magnitude))
			{
				this.hitBallDelay = 0;
				this.onHitParticle.transform.position = this.gameManager.Ball.transform.position;
				this.onHitParticle.Play();
			}
			else
			{
				this.hitBallDelay -= Time.fixedDeltaTime;
			}
		}
		if (this.isBot)
		{
			this.cdAfterHitBall -= Time.fixedDeltaTime;
			this.BotUpdate();
		}
	}

	private void Update()
	{
		if (this.playerId == 2)
		{
			// The right bound is x + 1.1 × width and the left bound is 1.2 × x, reset 0.05 inside
			// it; with x = -2 and width 4 these are 2.4 and -2.4 (reset to -2.35).
			if (this.shadowTransform.localPosition.x > this.constraintedPosition.x + this.constraintedPosition.width * 1.1f)
			{
				this.shadowTransform.localPosition = new Vector2(this.constraintedPosition.x + this.constraintedPosition.width * 1.1f, this.shadowTransform.localPosition.y);
			}
			
			if (this.shadowTransform.localPosition.x < this.constraintedPosition.x * 1.2f)
			{
				this.shadowTransform.localPosition = new Vector2(this.constraintedPosition.x * 1.2f + 0.05f, this.shadowTransform.localPosition.y);
			}
			if (this.shadowTransform.localPosition.y > this.constraintedPosition.y + this.constraintedPosition.height)
			{
				this.shadowTransform.localPosition = new Vector2(this.shadowTransform.localPosition.x, this.constraintedPosition.y + this.constraintedPosition.height);
			}
			// Below y - height the shadow jumps to y + 0.05; e.g. with y = 0 and height = 3, a
			// shadow at -3.2 moves to 0.05.
			if (this.shadowTransform.localPosition.y < this.constraintedPosition.y - this.constraintedPosition.height)
			{
				this.shadowTransform.localPosition = new Vector2(this.shadowTransform.localPosition.x, this.constraintedPosition.y + 0.05f);
			}
		}
		else
		{
			if (this.shadowTransform.localPosition.x > this.constraintedPosition.x + this.constraintedPosition.width * 1.1f)
			{
				this.shadowTransform.localPosition = new Vector2(this.constraintedPosition.x + this.constraintedPosition.width * 1.1f, this.shadowTransform.localPosition.y);
			}
			if (this.shadowTransform.localPosition.x < this.constraintedPosition.x * 1.2f)
			{
				this.shadowTransform.localPosition = new Vector2(this.constraintedPosition.x * 1.2f + 0.05f, this.shadowTransform.localPosition.y);
			}
			if (this.shadowTransform.localPosition.y > this.constraintedPosition.y + this.constraintedPosition.height)
			{
				this.shadowTransform.localPosition = new Vector2(this.shadowTransform.localPosition.x, this.constraintedPosition.y + this.constraintedPosition.height);
			}
			if (this.shadowTransform.localPosition.y < this.constraintedPosition.y - this.constraintedPosition.height)
			{
				this.shadowTransform.localPosition = new Vector2(this.shadowTransform.localPosition.x, this.constraintedPosition.y + 0.05f);
			}
		}
	}

	private void StateEnd(Spine.AnimationState state, int trackIndex)
	{
		if (this.spineAnim.AnimationName == "hit_b")
		{
			this.spineAnim.loop = true;
			this.spineAnim.AnimationName = "idle";
		}
	}

	private void BotUpdate()
	{
		if (!this.gameManager.GameStarted)
		{
			return;
		}
		Vector2 position = this.gameManager.Ball.position;
		Vector2 velocity = this.gameManager.Ball.velocity;
		bool flag = false;
		// The ball counts as going away for player 1 when it moves down or is below y = 0, and for
		// player 2 when it moves up or is above it.
		if ((velocity.y < 0f || position.y < 0f) && this.playerId == 1)
		{
			flag = true;
		}
		if ((velocity.y > 0f || position.y > 0f) && this.playerId == 2)
		{
			flag = true;
		}
		position.x += this.angleError;
		if (flag)
		{
			// In that case the bot follows the ball only sideways and returns to its starting row.
			position.y = this.initialPosition.y;
		}
		position += Vector2.Lerp(Vector2.zero, velocity * this.botParameters.MaxChasingVelocity, UnityEngine.Random.value);
		// hitBallDelay is capped at HitTheshold, so an idle bot starts a drag unless a hit window
		// was just set to full length; each drag draws a new aim error in [-0.5, 0.5).
		if (!this.isDragging && this.hitBallDelay < this.gameManager.HitTheshold)
		{
			this.StartDrag();
			this.angleError = UnityEngine.Random.value - 0.5f;
		}
		Vector2 vector = position - (Vector2)base.transform.position;
		if (vector.magnitude > this.botParameters.MaxChasingVelocity)
		{
			vector = vector.normalized * this.botParameters.MaxChasingVelocity;
		}
		this.lerpDelta = Vector2.Lerp(this.lerpDelta, vector, Time.unscaledDeltaTime * 10f);
		this.DragToPosition(this.lerpDelta);
		// A swing fires on contact once the post-hit cooldown is below zero.
		if (this.gameManager.Ball.IsTouching(this.collider) && this.cdAfterHitBall < 0f)
		{
			this.EndDrag(true);
		}
	}

	private void StartDrag()
	{
		this.isDragging = true;
		this.velocity = this.shadowRigidbody.velocity;
		this.spineAnim.loop = false;
		this.spineAnim.AnimationName = "hit_a";
	}

	private void DragToPosition(Vector2 delta)
	{
		if (!this.isDragging)
		{
			return;
		}
		float unscaledDeltaTime = Time.unscaledDeltaTime;
		Vector2 normalized = delta / unscaledDeltaTime;
		// Eases toward the instant velocity by 12 × frame time, about 20% per call at 60 fps.
		this.velocity = Vector2.Lerp(this.velocity, normalized, unscaledDeltaTime * 12);
		Vector2 position = delta + this.shadowRigidbody.position;
		this.shadowRigidbody.MovePosition(position);
	}

	private void EndDrag(bool hit)
	{
		if (!this.isDragging)
		{
			return;
		}
		if (hit)
		{
			// Opens the window at HitTheshold. A leftover below zero shortens it, e.g. T = 0.3 and
			// -0.01 give 0.29, while a window that is still open is reset to 0.3.
			this.hitBallDelay = Math.Min(this.hitBallDelay + this.gameManager.HitTheshold, this.gameManager.HitTheshold);
			this.spineAnim.loop = false;
			this.spineAnim.AnimationName = "hit_b";
			this.cdAfterHitBall = HIT_BALL_CD;
		}
		this.isDragging = false;
		// The shadow keeps the smoothed drag velocity, so a swipe carries on after release.
		this.shadowRigidbody.velocity = this.velocity;
	}

	public void SetSpineSkin(string skinName)
	{
		this.spineAnim.initialSkinName = skinName;
		if (this.spineAnim.state != null)
		{
			// The End handler moves from the old state to the rebuilt one so it stays attached
			// only once.
			this.spineAnim.state.End -= this.StateEnd;
		}
		this.spineAnim.Initialize(true);
		this.spineAnim.state.End += this.StateEnd;
	}

	public string GetSpineSkin()
	{
		return this.spineAnim.initialSkinName;
	}
}
