using UnityEngine;

/// <summary>
/// Inherits DonkuTeenBehavior; its own Start and Update do nothing.
/// </summary>
public class DonkuAudltBehavior : DonkuTeenBehavior {

	// Use this for initialization
	void Start () {
		
	}
	// Update is called once per frame
	void Update () {
		
	}
}
