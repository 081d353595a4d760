using UnityEngine;

/// <summary>
/// Inherits DonkuCommonBehavior; its own Start and Update do nothing.
/// </summary>
public class DonkuBabyBehavior : DonkuCommonBehavior {

	// Use this for initialization
	void Start () {

	}

	// Update is called once per frame
	void Update () {

	}
}
