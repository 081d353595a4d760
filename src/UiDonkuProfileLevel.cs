/*
 * Builds a growth timeline of three pet icons, at level 1, the baby evolution level and the teen
 * evolution level, with small dots for the levels in between. It then colors the icons and dots
 * from the pet's evolution history and current level. InitView must run once after Awake: it
 * labels the icons, slides the middle icon to its proportional spot and creates the dots, which
 * ApplyDonkuLv later recolors. Reached icons get the evolved model's sprite and blue labels, the
 * others a placeholder sprite and brown labels, and reached dots turn blue.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiDonkuProfileLevel : MonoBehaviour 
{
	/// <summary>
	/// Upper limit on the number of dots between one pair of icons.
	/// </summary>
	const int MAX_COUNT = 8;
	/// <summary>
	/// Largest gap between dot centres; it shrinks when the free space cannot fit it.
	/// </summary>
	const float DOT_SPACING = 33f;

	private class DonkuIcon
	{
		public Image imgDonku;
		public Text txtState;
		public Text txtLv;
	}

	RectTransform dotGroup;

	DonkuIcon donkuLvL = new DonkuIcon();
	DonkuIcon donkuLvM = new DonkuIcon();
	DonkuIcon donkuLvR = new DonkuIcon();

	/// <summary>
	/// Dots are keyed by the level they represent, and ApplyDonkuLv compares these keys with the
	/// current level. Because Dictionary.Add rejects a repeated key, InitDotGroup can run only once
	/// per instance.
	/// </summary>
	Dictionary<int, Image> dots = new Dictionary<int, Image>();

	Color blue = new Color(0f, 0.416f, 0.706f, 1f);
	Color brown = new Color(0.376f, 0.306f, 0.231f, 1f);


	void Awake ()
	{
		donkuLvL.imgDonku = ShortCut.GetComp<Image>(transform, "DonkuLv1");
		donkuLvL.txtState = ShortCut.GetComp<Text>(transform, "DonkuLv1/txtState");
		donkuLvL.txtLv = ShortCut.GetComp<Text>(transform, "DonkuLv1/txtState/Text");
		donkuLvL.txtState.text = LanguageMgr.getText("common/profile/baby");

		donkuLvM.imgDonku = ShortCut.GetComp<Image>(transform, "DonkuLv5");
		donkuLvM.txtState = ShortCut.GetComp<Text>(transform, "DonkuLv5/txtState");
		donkuLvM.txtLv = ShortCut.GetComp<Text>(transform, "DonkuLv5/txtState/Text");
		donkuLvM.txtState.text = LanguageMgr.getText("common/profile/teen");

		donkuLvR.imgDonku = ShortCut.GetComp<Image>(transform, "DonkuLv20");
		donkuLvR.txtState = ShortCut.GetComp<Text>(transform, "DonkuLv20/txtState");
		donkuLvR.txtLv = ShortCut.GetComp<Text>(transform, "DonkuLv20/txtState/Text");
		donkuLvR.txtState.text = LanguageMgr.getText("common/profile/adult");

		dotGroup = ShortCut.GetComp<RectTransform>(this.transform, "dotGroup");
	}

	// Use this for initialization
	void Start ()
	{	}

	public void InitView()
	{
		InitText();
		InitDonKuLvPos();
		InitDotGroup();
	}

	void InitText()
	{
		donkuLvL.txtLv.text = string.Format("LV.{0:0}", 1);
		donkuLvM.txtLv.text = string.Format("LV.{0:0}", McPet.babyEvolutionGrowth);
		donkuLvR.txtLv.text = string.Format("LV.{0:0}", McPet.teenEvolutionGrowth);
	}
	void InitDonKuLvPos()
	{
		// Places the middle icon at the fraction babyEvolutionGrowth / teenEvolutionGrowth of the
		// span between the outer icons; with a fraction of 0.25 and the outer icons at x 0 and
		// 400, it lands at x 100.
		float distance = McPet.babyEvolutionGrowth / McPet.teenEvolutionGrowth;

		float offset = (donkuLvR.imgDonku.rectTransform.anchoredPosition.x - donkuLvL.imgDonku.rectTransform.anchoredPosition.x) * distance;
		donkuLvM.imgDonku.rectTransform.anchoredPosition = new Vector2(donkuLvL.imgDonku.rectTransform.anchoredPosition.x + offset, 
			donkuLvM.imgDonku.rectTransform.anchoredPosition.y);
	}

	void InitDotGroup()
	{
		dotGroup.anchoredPosition = new Vector2(0, dotGroup.anchoredPosition.y);

		int babyLv = (int)McPet.babyEvolutionGrowth;
		int teenLv = (int)McPet.teenEvolutionGrowth;

		// The first segment gets babyLv - 2 dots and the second gets teenLv - 1 - babyLv, each
		// before the MAX_COUNT cap.
		CreateDotBetween(donkuLvL.imgDonku.rectTransform, donkuLvM.imgDonku.rectTransform, 1, babyLv, babyLv - 2);
		CreateDotBetween(donkuLvM.imgDonku.rectTransform, donkuLvR.imgDonku.rectTransform, babyLv, teenLv, teenLv - 1 - babyLv);

	}

	void CreateDotBetween(RectTransform rectL, RectTransform rectR, int minLv, int maxLv, int dotCount = 1)
	{
        dotCount = Mathf.Min(dotCount, MAX_COUNT);

		// distance calc between two icon
		float distance = Mathf.Abs(rectR.anchoredPosition.x - rectL.anchoredPosition.x);
		// Subtracting the half widths leaves only the free space between the two icons' edges.
		distance -= (rectR.sizeDelta.x + rectL.sizeDelta.x) / 2f;

		float center = (rectR.anchoredPosition.x + rectL.anchoredPosition.x) / 2f;

		// Level step between dots is half the range for a single dot, and otherwise the range
		// divided by the count, at least 1; levels 1 to 5 with 3 dots give a step of 1 and dot
		// levels 2, 3 and 4.
		int gap = Mathf.FloorToInt((maxLv - minLv) / 2f);
		if (dotCount > 1)
			gap = Mathf.Max(1, Mathf.FloorToInt((maxLv - minLv) / dotCount));

		// Dots are centred between the icons; 264 units of free space and 8 dots give a spacing of
		// 33, so the dots run from centre - 115.5 to centre + 115.5.
		float spacing = Mathf.Min(DOT_SPACING, distance / dotCount);
		float start = center - spacing * (dotCount - 1) / 2f; // left
		float end = center + spacing * (dotCount - 1) / 2f; // right

		for (int i = 0; i < dotCount; i++)
		{
			float XPos = Mathf.Lerp(start, end, (i) / (dotCount - 1f));
			int lv = minLv + gap * (i + 1);
			dots.Add(lv, CreateDot(lv.ToString(), new Vector2(XPos, 0)));
		}
	}

	Image CreateDot(string name, Vector2 pos)
	{
		GameObject go = new GameObject(name);
		// Passing false keeps the local layout values instead of the world position, so the
		// anchoredPosition set below is relative to dotGroup.
		go.transform.SetParent(dotGroup, false);
		Image img = go.AddComponent<Image>();

		RectTransform rect = go.GetComponent<RectTransform>();
		if (rect == null)
			rect = go.AddComponent<RectTransform>();

		rect.anchoredPosition3D = Vector3.zero;
		rect.anchoredPosition = pos;
		// Every dot starts with the unreached sprite, and ApplyDonkuLv swaps sprites later.
		img.sprite = Resources.Load<Sprite>("UI/UI03_home/ui_home_dot");
		img.SetNativeSize();

		return img;
	}

	/// <summary>
	/// history must hold at least four entries; indexes 1, 2 and 3 hold the baby, teen and adult
	/// model ids, and -1 means none is recorded.
	/// </summary>
	public void ApplyDonkuLv(int[] history, int lv)
	{
        // baby icon
        if (history[1] != -1)
        {
            donkuLvL.imgDonku.sprite = StaticDataManager.Instance.getPetModelTexture(history[1]).TennisSprite;

            donkuLvL.txtLv.color = blue;
            donkuLvL.txtState.color = blue;
        }
        else
        {
            donkuLvL.imgDonku.sprite = Resources.Load<Sprite>("UI/UI03_home/ui_home_donku_who");

            donkuLvL.txtLv.color = brown;
            donkuLvL.txtState.color = brown;
        }

        // teen icon
        if (history[2] != -1 && lv >= GDSetting.datas["DONKU_INITIAL_BABY_GROWTH"])
		{
            donkuLvM.imgDonku.sprite = StaticDataManager.Instance.getPetModelTexture(history[2]).TennisSprite;

            donkuLvM.txtLv.color = blue;
			donkuLvM.txtState.color = blue;
		}
		else
		{
			donkuLvM.imgDonku.sprite = Resources.Load<Sprite>("UI/UI03_home/ui_home_donku_who");

            donkuLvM.txtLv.color = brown;
			donkuLvM.txtState.color = brown;
		}

        // adult icon
        if (history[3] != -1 && lv >= GDSetting.datas["DONKU_INITIAL_TEEN_GROWTH"])
		{
            donkuLvR.imgDonku.sprite = StaticDataManager.Instance.getPetModelTexture(history[3]).TennisSprite;

            donkuLvR.txtLv.color = blue;
			donkuLvR.txtState.color = blue;
		}
		else
		{
			donkuLvR.imgDonku.sprite = Resources.Load<Sprite>("UI/UI03_home/ui_home_donku_who");

            donkuLvR.txtLv.color = brown;
			donkuLvR.txtState.color = brown;
		}

		foreach(KeyValuePair<int, Image> item in dots)
		{
			// A dot counts as reached when its level key is at or below lv; SetNativeSize then
			// resizes each dot to whichever sprite it now holds.
			if (item.Key <= lv)
			{
				item.Value.sprite = Resources.Load<Sprite>("UI/UI03_home/ui_home_blue_dot");
			}
			else
			{
				item.Value.sprite = Resources.Load<Sprite>("UI/UI03_home/ui_home_dot");
			}
			item.Value.SetNativeSize();
		}

	}

	public void ApplyDonkuLv(McPet pet)
	{
		ApplyDonkuLv(pet.EvolutionHistory, pet.Level);
	}

	void Update ()
	{
	}
}
