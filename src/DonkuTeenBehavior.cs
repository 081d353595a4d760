using UnityEngine;

/// <summary>
/// Adds nothing of its own; all behaviour comes from DonkuCommonBehavior.
/// </summary>
public class DonkuTeenBehavior : DonkuCommonBehavior
{
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
