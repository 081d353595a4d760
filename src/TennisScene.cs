using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// This scene ignores its load data and does nothing each frame.
/// </summary>
public class TennisScene : FENSALIXScene {
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public override void onSceneLoaded(Dictionary<string, object> data)
	{
	}
}
