/*
 * Plays the particles particleSystemTriggerDelay seconds into the facility's use coroutine.
 */
using System.Collections;
using UnityEngine;

class FallingBricksHandler : TriggerAnimationFacility
{
	[SerializeField]
	private float particleSystemTriggerDelay;

	[SerializeField]
	private ParticleSystem particles;

	protected override IEnumerator UsingSubCoroutine()
	{
		yield return new WaitForSeconds(particleSystemTriggerDelay);
		particles.Play();
	}
}
