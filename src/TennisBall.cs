/*
 * Drives a tennis ball's look and its hit response. Each physics step it scales the ball by the
 * bounce height from the manager's FullBounce, turns it to face its motion since the last step,
 * and offsets its shadow by that scale. HitBall redirects the velocity within an angle limit and
 * flashes. SetEmissionBySpeed chooses the tail or the normal particles.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Rigidbody2D))]
public class TennisBall : MonoBehaviour {
	#region Shadow config settting(y value translate)
	const float SHADOW_MIN_Y = 0f;
	const float SHADOW_MAX_Y = 1f;
	#endregion

	#region Scale config settting(y value translate)
	const float MIN_SCALE = 1f;
	const float MAX_SCALE = 1.5f;
	#endregion
		
	[SerializeField] private ParticleSystem tailParticle;
	[SerializeField] private ParticleSystem normalParticle;
	[SerializeField] private TennisGameManager gameManager;
	private Rigidbody2D rigidbody;
	private Vector3 direction;
	private Vector3 currectScale;

	private Vector2 prePos;

	[SerializeField] private GameObject theFlash;

	[SerializeField] private GameObject shadow;

	private void Awake()
	{
		rigidbody = GetComponent<Rigidbody2D>();
		transform.localScale = new Vector3(0.2f,0.2f,0.2f);
		SetBallScale(transform.localScale);
		prePos = transform.position;
	}

	private void FixedUpdate()
	{
		// The factor comes from Helper.ReMapLerp over the bounce height, with ranges 0 to 10 and 1
		// to MAX_SCALE. It multiplies the scale last set by SetBallScale.
		float scaleRate = Helper.ReMapLerp(gameManager.Bounce.BouncePosition,0f,10f,1f,MAX_SCALE);
		transform.localScale = currectScale * scaleRate;

		Vector2 moveDeviation = (rigidbody.position - prePos).normalized;
		Vector3 toVector = Quaternion.LookRotation(Vector3.forward, moveDeviation).eulerAngles;
		transform.localEulerAngles = toVector;
		prePos = transform.position;

		shadow.transform.position = new Vector3(transform.position.x,transform.position.y + CalculationShadowY(scaleRate),transform.position.z);

	}

	private float CalculationShadowY(float scaleRate)
	{
		float translateY = 0f;
		// Scale 1 maps to -1 and 1.5 maps to 0, so scale 1.25 gives -0.5 and a higher ball draws
		// its shadow closer.
		translateY = -1f*(1f-((scaleRate-1f) / 0.5f));

		return translateY;
	}

	public void SetBallScale(Vector3 newScale)
	{
		currectScale = newScale;
	}

	public void SetEmissionBySpeed(float speed)
	{
		float ratio = speed * 3f;

		// Above speed 10, only the tail emits, at three times the speed (12 gives 36). Otherwise
		// only the normal particle emits, so speed 0 stops both.
		if(speed > 10f)
		{
			SetStrengthParticle(ratio);
			SetNormalParticle(0f);
		}
		else
		{
			SetStrengthParticle(0f);
			SetNormalParticle(ratio);
		}
	}

	private void SetStrengthParticle(float rate)
	{
		ParticleSystem.EmissionModule em = tailParticle.emission;
		em.rate = new ParticleSystem.MinMaxCurve(rate);
	}

	private void SetNormalParticle(float rate)
	{
		ParticleSystem.EmissionModule em = normalParticle.emission;
		em.rate = new ParticleSystem.MinMaxCurve(rate);
	}

	public bool HitBall(int player, Collider2D collider, Vector2 position, float speed)
	{
		if(rigidbody.IsTouching(collider))
		{
			// Nothing changes unless the given collider touches the ball. A speed of zero becomes
			// 1.
			if (Mathf.Approximately(speed, 0))
				speed = 1;

			float angleLimit = gameManager.BounceAngleClamp;

			Vector2 moveDeviation = (rigidbody.position - position).normalized;
			Vector3 toVector = Quaternion.LookRotation(Vector3.forward, moveDeviation).eulerAngles;

			// Player 1's outgoing angle is clamped around 180 degrees, pointing down; player 2's
			// is clamped around 0, pointing up.
			switch(player)
			{
				case 1:
					toVector.z = Helper.ClampRepeated(toVector.z, 180 - angleLimit, 180 + angleLimit, 360);
					break;
				case 2:

					toVector.z = Helper.ClampRepeated(toVector.z, -angleLimit, angleLimit, 360);
					break;
			}

			moveDeviation = Quaternion.Euler(toVector) * (Vector2)Vector2.up;

			// Speed grows by 5% and is clamped to the manager's range, so 10 within 5 to 20 gives
			// 10.5.
			rigidbody.velocity = moveDeviation * Mathf.Clamp(speed * 1.05f, gameManager.BounceSpeed, gameManager.MaxBounceSpeed);
			StartCoroutine(HitEffect());
			return true;
		}
		return false;
	}

	private IEnumerator HitEffect()
	{
		theFlash.SetActive(true);
		yield return new WaitForSeconds(0.15f);
		theFlash.SetActive(false);
	}
}
