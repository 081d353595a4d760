/*
 * Displays the latest tip's text and images and marks that tip as read. Start wires the close
 * button and sets the title. ReadTips then shows TipsMgr's LastTipId and calls ReadTip. After
 * that, HomeLayer, when present, updates its tips button.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TipsHUD : HUD
{
	[SerializeField]
	private Text contentText;
	[SerializeField]
	private Button btnClose;
	[SerializeField]
	private RectTransform rectImgs;
	[SerializeField]
	private RectTransform content;
	
	public override void Awake()
	{
		base.Awake();
	}

	public override void Start()
	{
		base.Start();
		
		btnClose.onClick.AddListener((() => { OnClickButton(btnClose); }));

		InitLang();
		ReadTips();

		if(HomeLayer.instance)
			HomeLayer.instance.UpdateTipsButton();
	}

	/// <summary>
	/// A single image goes straight into content, with MinSize as its minimum width. Several images
	/// go into the rectImgs grid, with MinSize as a square cell size. With no images the grid is
	/// hidden.
	/// </summary>
	private void ShowTips(int id)
	{
		contentText.text = LanguageMgr.getText("tips/" + id);
		var tipStaticData = StaticDataManager.Instance.GetTipsStaticDataById(id);

		if (tipStaticData != null && tipStaticData.Imgs != null && tipStaticData.Imgs.Length > 0)
		{
			if (tipStaticData.Imgs.Length == 1)
			{
				GameObject img = new GameObject(tipStaticData.Imgs[0]);
				Image i = img.AddComponent<Image>();
				i.sprite = CCSpriteController.Instance.getSpriteByName(tipStaticData.Imgs[0]);
				i.color = Color.white;
				i.preserveAspect = true;
				img.transform.SetParent(content);
				// Resets scale and position after parenting so that the image follows the layout
				// rather than its own transform.
				img.transform.localScale = Vector3.one;
				i.rectTransform.anchoredPosition3D = Vector3.zero;

				if(tipStaticData.MinSize > 0)
				{
					LayoutElement element = img.AddComponent<LayoutElement>();
					element.minWidth = tipStaticData.MinSize;
				}
			}
			else
			{
				if(tipStaticData.MinSize > 0)
					rectImgs.GetComponent<GridLayoutGroup>().cellSize = new Vector2(tipStaticData.MinSize,tipStaticData.MinSize);
				// Uses half the image count rounded up, so 5 images give a constraint count of 3.
				rectImgs.GetComponent<GridLayoutGroup>().constraintCount = Mathf.CeilToInt(tipStaticData.Imgs.Length / 2.0f);
				for (int idx = 0; idx < tipStaticData.Imgs.Length; idx++)
				{
					GameObject img = new GameObject(tipStaticData.Imgs[idx]);
					Image i = img.AddComponent<Image>();
					i.sprite = CCSpriteController.Instance.getSpriteByName(tipStaticData.Imgs[idx]);
					i.color = Color.white;
					i.preserveAspect = true;
					img.transform.SetParent(rectImgs);
					img.transform.localScale = Vector3.one;
					i.rectTransform.anchoredPosition3D = Vector3.zero;
					
				}
			}
		}
		else
		{
			rectImgs.gameObject.SetActive(false);
		}
	}

	private void ReadTips()
	{
		// An ID of zero or below means there is no tip, so nothing is shown or marked read.
		if (TipsMgr.instance.LastTipId <= 0)
			return;
		
		ShowTips(TipsMgr.instance.LastTipId);
		
		TipsMgr.instance.ReadTip();
	}

	void InitLang()
	{
		GetComp<Text>("Bg/Container/txtTitle").text = LanguageMgr.getText("tips/title");
	}

	void OnClickButton(Button btn)
	{
		McAppController.instance.SEManager.PlaySE("button_click");
		if (btn == btnClose)
		{
			dismiss();
		}
	}
	
	// Update is called once per frame
	void Update()
	{
	}
}
