/*
 * Positions a marker along a BMI bar and shows the rounded value with a localized weight category,
 * clamping the input to the bar's 10 to 50 range first.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiDonkuProfileBmi : MonoBehaviour
{
	const float MIN = 10f;
	const float MAX = 50f;

	RectTransform rectBar;
	RectTransform rectBmi;
	Text txtCurrentBmi;
	Text txtBmiState;

	void Awake ()
	{
		rectBar = ShortCut.GetComp<RectTransform>(transform, "bmiBar/bar");
		rectBmi = ShortCut.GetComp<RectTransform>(transform, "bmiBar/bar/currentBmi");
		txtCurrentBmi = ShortCut.GetComp<Text>(transform, "bmiBar/bar/currentBmi/textBg/Text");
		txtBmiState = ShortCut.GetComp<Text>(transform, "txtBmiState");

	}

	// Use this for initialization
	void Start ()
	{
	}

	public void SetBmi(float bmi)
	{
		if (bmi < MIN) bmi = MIN;
		if (bmi > MAX) bmi = MAX;
		// 40 is MAX - MIN, so norm spans 0 to 1; a BMI of 22 gives 0.3 and puts the marker at 30
		// percent of the bar width.
		float norm = (bmi - MIN) / 40f;
		rectBmi.anchoredPosition = new Vector2(rectBar.sizeDelta.x * norm, rectBmi.anchoredPosition.y);
		txtCurrentBmi.text = Mathf.RoundToInt(bmi).ToString();

		// Ranges include their upper bound; anything at or below 18, including clamped low values,
		// is underweight.
		if (40f < bmi && bmi <= MAX)
		{
			txtBmiState.text = LanguageMgr.getText("commom/bmi/extremeobesity");
		}
		else if (30f < bmi && bmi <= 40f)
		{
			txtBmiState.text = LanguageMgr.getText("commom/bmi/obesity");
		}
		else if (25f < bmi && bmi <= 30f)
		{
			txtBmiState.text = LanguageMgr.getText("commom/bmi/overweight");
		}
		else if (18f < bmi && bmi <= 25f)
		{
			txtBmiState.text = LanguageMgr.getText("commom/bmi/normalweight");
		}
		else
		{
			txtBmiState.text = LanguageMgr.getText("commom/bmi/underweight");
		}
	}

	void Update ()
	{
	}
}
