/*
 * Shows seven crystal-fragment counters, each as "count/100" text plus a progress image whose
 * material cutoff shrinks as the count rises, and enables the unlock button only when every
 * counter reaches 100. Awake looks up the text and image-material references by hierarchy path
 * into arrays indexed by crystal color. Start must run after it, because it fills those arrays
 * from player data, wires the buttons and sets the crystal sprites. The back button leaves the
 * scene; the info button opens the fragment finder scene once camera access is granted, and
 * otherwise asks for access first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiCrystalUnlock : FENSALIXScene {

	/// <summary>
	/// Fragments needed per color; used both as the label denominator and in the completion check.
	/// </summary>
	const int total = 100;
	private Button btnUnlock;
	private Text[] txts = new Text[7];
	private Button btnFrag;
	private Material[] mats = new Material[7];

	private UICustomButtonBase btnback;
	private UICustomButtonBase btnInfo;
	public override void onSceneLoaded(Dictionary<string, object> data)
	{
	}

	public override void Awake()
	{
		base.Awake();

		btnUnlock = ShortCut.GetComp<Button>(transform, "Base/unlockBtn");

		btnback = ShortCut.GetComp<UICustomButtonBase>(this.transform, "backBtn");
		btnInfo = ShortCut.GetComp<UICustomButtonBase>(this.transform, "infoBtn");

		txts[(int)McDef.CrystalColor.Red]    = ShortCut.GetComp<Text>(transform, "Base/Crystal/Red/Text");
		txts[(int)McDef.CrystalColor.Blue]   = ShortCut.GetComp<Text>(transform, "Base/Crystal/Blue/Text");
		txts[(int)McDef.CrystalColor.Green]  = ShortCut.GetComp<Text>(transform, "Base/Crystal/Green/Text");
		txts[(int)McDef.CrystalColor.Indigo] = ShortCut.GetComp<Text>(transform, "Base/Crystal/Indigo/Text");
		txts[(int)McDef.CrystalColor.Orange] = ShortCut.GetComp<Text>(transform, "Base/Crystal/Orange/Text");
		txts[(int)McDef.CrystalColor.Violet] = ShortCut.GetComp<Text>(transform, "Base/Crystal/Violet/Text");
		txts[(int)McDef.CrystalColor.Yellow] = ShortCut.GetComp<Text>(transform, "Base/Crystal/Yellow/Text");

		// Each progress image's material is kept so ChangeProgress can set its _Cutoff value
		// directly.
		mats[(int)McDef.CrystalColor.Red]    = ShortCut.GetComp<Image>(transform, "Base/Progress/Red").material;
		mats[(int)McDef.CrystalColor.Blue]   = ShortCut.GetComp<Image>(transform, "Base/Progress/Blue").material;
		mats[(int)McDef.CrystalColor.Green]  = ShortCut.GetComp<Image>(transform, "Base/Progress/Green").material;
		mats[(int)McDef.CrystalColor.Indigo] = ShortCut.GetComp<Image>(transform, "Base/Progress/Indigo").material;
		mats[(int)McDef.CrystalColor.Orange] = ShortCut.GetComp<Image>(transform, "Base/Progress/Orange").material;
		mats[(int)McDef.CrystalColor.Violet] = ShortCut.GetComp<Image>(transform, "Base/Progress/Violet").material;
		mats[(int)McDef.CrystalColor.Yellow] = ShortCut.GetComp<Image>(transform, "Base/Progress/Yellow").material;

	}

	// Use this for initialization
	public override void Start ()
    {
		base.Start();
		UpdateProgress();

		// The listener only shows a confirm HUD with a fixed message, and it can fire only after
		// UpdateProgress has found all seven counts at or above total.
		btnUnlock.onClick.AddListener(delegate
		{
			var hud = HUDController.createHUD(string.Empty, "Coming soon!", HUD.HUDType.kConfirm);
			hud.push(true);
		});

		// The back button routes through OnClickBtn, which returns to the previous scene.
		btnback.SetOnClickCallback(delegate
		{
			OnClickBtn(btnback);
		});
		btnInfo.SetOnClickCallback(delegate
		{
            // Without camera permission a true/false alert is pushed, and only its button 1
            // requests access, passing the scene name to open afterwards.
            if (NativeUtils.hasAuthorizeCamera())
            {
                SceneManager.Instance.replaceScene("FragmentFinder");
            }
            else
            {
                HUD hud = HUDController.createHUD("", LanguageMgr.getText("common/alert/148"), HUD.HUDType.kTrueFalse);
                hud.OnAlertButtonDidClickEvent += new OnHUDButtonDidClick(delegate (HUD name, int button)
                {
                    if (button == 1)
                    {
                        NativeUtils.OpenCameraAuth("FragmentFinder");
                    }
                });

                hud.push(true);
            }
		});

		InitImage();
	}

	void InitImage()
	{
        // Item ids 105 to 111 supply the crystal sprites; the color each id goes with is fixed
        // here, separately from the 105 + i pairing in UpdateProgress.
        ShortCut.GetComp<Image>(transform, "Base/Crystal/Red").sprite = CCSpriteController.Instance.getSpriteByName(McUtils.GetItemSpriteName(105));
        ShortCut.GetComp<Image>(transform, "Base/Crystal/Blue").sprite = CCSpriteController.Instance.getSpriteByName(McUtils.GetItemSpriteName(109));
        ShortCut.GetComp<Image>(transform, "Base/Crystal/Green").sprite = CCSpriteController.Instance.getSpriteByName(McUtils.GetItemSpriteName(108));
        ShortCut.GetComp<Image>(transform, "Base/Crystal/Indigo").sprite = CCSpriteController.Instance.getSpriteByName( McUtils.GetItemSpriteName(110));
        ShortCut.GetComp<Image>(transform, "Base/Crystal/Orange").sprite = CCSpriteController.Instance.getSpriteByName(McUtils.GetItemSpriteName(106));
        ShortCut.GetComp<Image>(transform, "Base/Crystal/Violet").sprite = CCSpriteController.Instance.getSpriteByName(McUtils.GetItemSpriteName(111));
        ShortCut.GetComp<Image>(transform, "Base/Crystal/Yellow").sprite = CCSpriteController.Instance.getSpriteByName(McUtils.GetItemSpriteName(107));
	}

	void OnClickBtn(UICustomButtonBase btn)
	{
		if (btn == btnback)
		{
			SceneManager.Instance.backScene();
		}
		else if (btn == btnInfo)
		{
			Debug.Log("info");
		}
	}
	void UpdateProgress()
	{
		// Starts true and is cleared by the first count below total; six colors at 100 and one at
		// 99 leave the button disabled.
		bool complete = true;
		for (int i = 0; i < 7; i++)
		{
            // Fragment ids run from 105 to 111, and the count for id 105 + i goes to the color
            // whose enum value is i.
            int count = PlayerDataManager.Instance.PlayerData.GetFragmentCount(105 + i);

			ChangeProgress((McDef.CrystalColor)i, count);
			if(complete && count < total)
			{
				complete = false;
			}
		}
		btnUnlock.interactable = complete;
	}

	void ChangeProgress(McDef.CrystalColor col, int count)
	{
		txts[(int)col].text = string.Format("{0}/{1}", count, total);

		// Maps the count to a cutoff from 1 (empty) down to 0 (full): 40 fragments give 0.6, and
		// anything from 100 up gives 0, while the label still shows the raw number, such as
		// "150/100".
		var cut = 1f - Mathf.Min(1f, count / 100f);
		mats[(int)col].SetFloat("_Cutoff", cut);
	}

	void Update ()
    {
		
	}

}
