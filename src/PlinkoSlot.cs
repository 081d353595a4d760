/*
 * When a collider enters this slot's trigger, the slot reports its GameObject name to
 * PlinkoGameMgr as the slot number. The name must parse as an integer, or int.Parse throws.
 */
using UnityEngine;

public class PlinkoSlot : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{

	}
	
	void OnTriggerEnter (Collider other)
	{
		Debug.Log("OnTriggerEnter" + this.name);

		PlinkoGameMgr.instance.OnTriggerSlot(int.Parse(this.name));
	}

	void Update ()
	{
	
	}
}
