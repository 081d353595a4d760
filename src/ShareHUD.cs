/*
 * Shows a panel of share buttons, each of which opens its app when installed or else its store
 * page. Awake binds the button at each index under Bg/Content to the entry at the same index in
 * urlSchema and itunes, so the child order must match both arrays. show fades the button images
 * in.
 */
using Common;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ShareHUD : HUD
{
	private UnityEngine.UI.Button[] buttons;
	private UnityEngine.UI.Button btnBack;
	/// <summary>
	/// Pairs by index with itunes and with the buttons. A button beyond the array length throws
	/// IndexOutOfRangeException when clicked.
	/// </summary>
	private string[] urlSchema =
	{
		"com.facebook.katana",
		"com.whatsapp",
		"com.tencent.mm",
		"com.instagram.android",
	};

	private string[] itunes =
	{
		"https://play.google.com/store/apps/details?id=com.facebook.katana",
		"https://play.google.com/store/apps/details?id=com.whatsapp",
		"https://play.google.com/store/apps/details?id=com.tencent.mm",
		"https://play.google.com/store/apps/details?id=com.instagram.android",
	};

	private void Awake()
	{
		btnBack = this.GetComp<UnityEngine.UI.Button>("Bg/BtnClose");
		btnBack.onClick.AddListener(() => { this.dismiss(); });
		buttons = this.GetChildComps<UnityEngine.UI.Button>("Bg/Content");
		for (int i = 0; i < buttons.Length; ++i)
		{
			// Copies i so that each listener captures its own index rather than the loop's final
			// value.
			var idx = i;
			
			buttons[i].onClick.AddListener(() =>
			{
				if (NativeWrapper.Instance.IsAppInstalled(urlSchema[idx]))
				{
					NativeWrapper.Instance.OpenApp(urlSchema[idx], string.Empty);
				}
				else
				{
					Application.OpenURL(itunes[idx]);	
				}
			});
		}
		
		base.Awake();
	}

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}
	public override void show()
	{
		base.gameObject.SetActive(true);
		for (int i = 0; i < buttons.Length; ++i)
		{
			buttons[i].image.color = new Color(1, 1, 1, 0);
			buttons[i].image.DOFade(1, 0.7f).SetEase(Ease.InSine).SetDelay(0.1f);
		}
		
	}

}
