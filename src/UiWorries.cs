/*
 * Scene screen with one button that switches to the KeepAttack scene.
 */
using UnityEngine;
using System.Collections.Generic;
using ShowroomSDK;
using UnityEngine.UI;


public class UiWorries : FENSALIXScene
{
	Button _btnKeepAttack;
	public UiWorries():base() 
	{
	}
	
	public override void onSceneLoaded(Dictionary<string, object> data)
	{
	}

	//생성자 역할 
	public override void Awake ()
	{
		base.Awake();
		// Found by child name in Awake, so the listener added in Start (which Unity runs after
		// Awake) has a button to attach to.
		_btnKeepAttack = ShortCut.GetComp<Button>(transform, "btnKeepAttack");
	}

	//init 역할
	public override void Start () 
	{
		base.Start();
		_btnKeepAttack.onClick.AddListener(
			()=>{
				OnClickButton(_btnKeepAttack);
		});
	}
	
	void OnClickButton(Button btn)
	{
		if(btn == _btnKeepAttack)
		{
			SceneManager.Instance.replaceScene("KeepAttack");
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
 
	}
}
