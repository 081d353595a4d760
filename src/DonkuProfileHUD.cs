/*
 * Shows a pet profile with five personality bars and a three-axis fitness chart drawn by three
 * polygons, together with localized labels. Awake resolves components and draws default bar
 * values. Start fills the labels from the positive and negative title arrays and schedules a
 * fitness redraw. setFitness stores the three values and redraws, and show redraws them again once
 * the open animation finishes.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;
using UnityEngine.UI;
using CallBack;
using DG.Tweening;

public class DonkuProfileHUD:HUD
{
	Button btnClose;
	ProfileTitle profileTitle;
	RectTransform contentTrans;
	CanvasGroup container;

	Text[] positiveAttriTitle;
	Text[] negativeAttriTitle;

	Text txtPersonality;
	Text txtFitness;
	Text txtStrength;
	Text txtAgility;
	Text txtStamina;

	/// <summary>
	/// Bar height in pixels for a value of magnitude 1.
	/// </summary>
	const float maxCubeHeight = 90f;

	UIPolygon tri_left;
	UIPolygon tri_Right;
	UIPolygon tri_Top;
	Image[] verticalbars;

	/// <summary>
	/// Kept in fields so updateFitness can reapply them whenever the chart is redrawn.
	/// </summary>
	float agility;
	float strength;
	float stamina;

	bool isInitialized = false;

	bool requireRedraw = false;

	/// <summary>
	/// Entry i labels the i-th Text found under PositiveAttribute; Start throws if there are more
	/// Texts than entries.
	/// </summary>
	string[] positiveTitle = 
	{
		"curious",
		"organized",
		"passion",
		"kind",
		"calm"
	};

	string[] negativeTitle = 
	{
		"raditional",
		"lazy",
		"shy",
		"rude",
		"emotional"
	};

	public DonkuProfileHUD():base()
	{	
	}

	public override void Awake()
	{
		contentTrans = GetComp<RectTransform>("Bg");
		container = GetComp<CanvasGroup>("Bg/Container");
		profileTitle = GetComp<ProfileTitle>("Bg/Container/Top");
		btnClose = GetComp<Button>("Bg/Container/BtnClose"); 
		btnClose.onClick.AddListener(() => {
			McAppController.instance.SEManager.PlaySE("cancel");
			dismiss();
		});

		positiveAttriTitle = GetChildComps<Text>("Bg/Container/Middle/Image/PositiveAttribute");
		negativeAttriTitle = GetChildComps<Text>("Bg/Container/Middle/Image/NegativeAttribute");
		verticalbars = GetChildComps<Image>("Bg/Container/Middle/Image/VerticalBar");

		txtStrength = GetComp<Text>("Bg/Container/Bottom/Strength");
		txtAgility = GetComp<Text>("Bg/Container/Bottom/Agility");
		txtStamina = GetComp<Text>("Bg/Container/Bottom/Stamina");
		tri_left = GetComp<UIPolygon>("Bg/Container/Bottom/Image/Left");
		tri_Top = GetComp<UIPolygon>("Bg/Container/Bottom/Image/Top");
		tri_Right = GetComp<UIPolygon>("Bg/Container/Bottom/Image/Right");

		txtPersonality = GetComp<Text>("Bg/Container/Middle/Text");
		txtFitness = GetComp<Text>("Bg/Container/Bottom/Text");

		// Sample values drawn until setAttribute is called again; one value per bar.
		setAttribute(1f,0.5f,-0.5f,1f,-0.3f);

		base.Awake();
	}

	public override void Start()
	{
		base.Start();
		for(int i=0;i<positiveAttriTitle.Length;i++)
		{
			positiveAttriTitle[i].text = LanguageMgr.getText("donku/personality/"+positiveTitle[i]);
		}
		for(int j=0;j< negativeAttriTitle.Length;j++)
		{
			negativeAttriTitle[j].text = LanguageMgr.getText("donku/personality/"+negativeTitle[j]);
		}

		txtFitness.text = LanguageMgr.getText("donku/fitness");
		txtPersonality.text = LanguageMgr.getText("donku/personality");
		txtStrength.text = LanguageMgr.getText("donku/fitness/strength");
		txtAgility.text = LanguageMgr.getText("donku/fitness/agility");
		txtStamina.text = LanguageMgr.getText("donku/fitness/stamina");

		// DOTween's DelayedCall redraws the fitness polygons 0.1 s after Start.
		DG.Tweening.DOVirtual.DelayedCall(0.1f,()=>{ 
			updateFitness(); 
		});
	}

	void Update()
	{
	}

	//values range from -1 to 1;
	public void setAttribute(params float[] values)
	{
		// Height is 90 times the magnitude, so -0.5 gives 45 px. The sign flips a bar by rotating
		// it 180° on z: non-positive values are rotated for every bar except the last, which is
		// rotated for positive values instead. values needs at least one entry per bar.
		for(int i=0;i<verticalbars.Length;i++)
		{
			verticalbars[i].rectTransform.sizeDelta = new Vector2(40,maxCubeHeight*Mathf.Abs(values[i]));
			if(i==verticalbars.Length-1)//Special case for the last bar
				verticalbars[i].rectTransform.localEulerAngles = new Vector3(0,0,values[i]>0?-180:0);
			else
				verticalbars[i].rectTransform.localEulerAngles = new Vector3(0,0,values[i]<=0?-180:0);
		}
	}

	public void setTitles(string left, string center, string right)
	{
		// The center argument is ignored, so the middle title is always empty.
		profileTitle.setTitles(left,string.Empty,right );
	}

	public override void show()
	{
		this.gameObject.SetActive(true);
		contentTrans.localScale = new UnityEngine.Vector3(1, 0, 1);
		container.alpha = 0;
		contentTrans.DOScaleY(1, 0.3f).SetDelay(0.2f).SetEase(Ease.InExpo).OnComplete(() =>
			{
				container.DOFade(1, 0.3f).SetEase(Ease.InSine).OnComplete(() =>{
					// Redrawn after the fade so the chart shows the latest stored values before
					// showCallBack.
					updateFitness();
					showCallBack();
				});
			});
	}

	public override void dismiss()
	{
		container.DOFade(0, 0.3f).SetEase(Ease.InSine).OnComplete(() =>
			{
				contentTrans.DOScaleY(0, 0.3f).SetDelay(0.2f).SetEase(Ease.OutExpo).OnComplete(() => {
					hideCallBack();
				});
			});
	}

	public void setName(string name)
	{
		profileTitle.setName(name);
	}

	public void setFitness(float ag, float str, float sta)
	{
		agility = ag;
		strength = str;
		stamina = sta;
		updateFitness();
	}

	public void updateFitness()
	{
		// Each value is written into two polygons at the vertex they share: agility into Right[2]
		// and Left[0], strength into Left[2] and Top[0], stamina into Right[0] and Top[2]. This
		// keeps adjacent triangles meeting at the same point.
		tri_Right.VerticesDistances[2] = agility;
		tri_left.VerticesDistances[0] = agility;
		tri_left.VerticesDistances[2] = strength;
		tri_Top.VerticesDistances[0] = strength;
		tri_Right.VerticesDistances[0] = stamina;
		tri_Top.VerticesDistances[2] = stamina;

		// Marks the meshes dirty so the changed distances are rebuilt on the next UI update.
		tri_Right.SetAllDirty();
		tri_Top.SetAllDirty();
		tri_left.SetAllDirty();
	}
}
