/*
 * Enables this object's Animator once the first frame after Start has finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

internal class DelayedEnable : MonoBehaviour
{
	private IEnumerator Start()
	{
		yield return new WaitForEndOfFrame();
		GetComponent<Animator>().enabled = true;
	}
}
