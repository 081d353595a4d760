/*
 * Plinko scene UI. Awake finds the text and button components by child path. Start hooks the back
 * button and the player-data change event, fills in localized text, and draws the current gold.
 * OnDestroy detaches the event handler that Start added.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using UnityEngine.UI;
using System;

public class PlinkoUi : FENSALIXScene
{
	Text txtDropHint;
	Text txtGold;

	UICustomButtonBase btnBack;
	McButton btnGold;
	
	#region implemented abstract members of uipage
	public override void onSceneLoaded (Dictionary<string, object> data)
	{

	}
	#endregion
	public override void Awake()
	{
		base.Awake ();

		txtGold = ShortCut.GetComp<Text>(transform, "CoinGroup/BtnGoldCount/Text");
		txtDropHint = ShortCut.GetComp<Text>(transform, "Text");
		btnBack = ShortCut.GetComp<UICustomButtonBase> (transform, "btnBack");
		btnGold = ShortCut.GetComp<McButton>(this.transform, "CoinGroup/BtnGoldCount");


	}
	// Use this for initialization
	public override void Start ()
	{
		// Paired with the removal in OnDestroy; without it, the handler would keep running on a
		// destroyed scene.
		PlayerDataManager.Instance.PlayerData.OnPlayerDataChanged += refreshPlayerData;

		btnBack.SetOnClickCallback(delegate {SceneManager.Instance.backScene();});


		InitLang();
		// An empty key forces the first gold refresh, since the handler only reacts to "Money" or
		// an empty key.
		refreshPlayerData("");


	
	}

	void refreshPlayerData(string key)
	{
		if (key.Equals ("Money"))
		{
			
			txtGold.text = PlayerDataManager.Instance.PlayerData.Money.ToString ();
		}
		
		if (string.IsNullOrEmpty (key))
		{
			
			txtGold.text = PlayerDataManager.Instance.PlayerData.Money.ToString ();
			
		}
	}

	void InitLang()
	{
		// Reads the cost from PlinkoGameMgr.instance, so that manager must exist before this
		// scene's Start runs.
		this.GetComp<Text>("egg/TxtCoin").text = PlinkoGameMgr.instance.Cost.ToString();
		this.GetComp<Text>("Text").text = LanguageMgr.getText("plinko/drop");
	}

	public void ActiveDropHint(bool active)
	{
		txtDropHint.gameObject.SetActive(active);
	}



	// Update is called once per frame
	void Update ()
	{
	
	}

	void OnDestroy()
	{
		PlayerDataManager.Instance.PlayerData.OnPlayerDataChanged -= refreshPlayerData;

	}
}
