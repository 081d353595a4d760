/*
 * Asks a yes/no question beside six images whose sprites are looked up by their object names. Yes
 * pushes the achievement list, and either answer closes the panel. Awake finds the buttons before
 * Start adds their listeners and labels.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ToTrophiesHUD : HUD
{
	private Button btnY, btnN;

	/// <summary>
	/// Every slot needs an assigned image, because Awake reads each entry's object name.
	/// </summary>
	[SerializeField] private Image[] imgs = new Image[6];

	public override void Awake()
	{
		base.Awake();

		btnY = GetComp<Button>("Bg/Buttons/BtnYes");
		btnN = GetComp<Button>("Bg/Buttons/BtnNo");

		foreach (var img in imgs)
		{
			img.sprite = CCSpriteController.Instance.getSpriteByName(img.gameObject.name);
		}
	}

	public override void Start()
	{
		base.Start();
		btnY.onClick.AddListener((() => { OnClickButton(btnY); }));
		btnN.onClick.AddListener((() => { OnClickButton(btnN); }));

		InitLang();
	}

	void InitLang()
	{
		GetComp<Text>("Bg/Title").text = LanguageMgr.getText("common/alert/144");
		btnN.transform.GetComp<Text>("Text").text = LanguageMgr.getText("common/alert/no");
		btnY.transform.GetComp<Text>("Text").text = LanguageMgr.getText("common/alert/yes");
	}

	void OnClickButton(Button btn)
	{
		if (btn == btnN)
		{
			McAppController.instance.SEManager.PlaySE("cancel");
			dismiss();
		}
		else if (btn == btnY)
		{
			McAppController.instance.SEManager.PlaySE("ok");
			HUDController.Instance.pushHUD("AcheivementListHUD", true);
			dismiss();
		}
	}
}
