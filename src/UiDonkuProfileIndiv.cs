/*
 * Draws a five-axis polygon chart of a pet's personality stats, each scaled to a maximum read from
 * game settings according to the pet's growth stage. Awake finds the polygon and Start sets the
 * axis icons. SetIndividual writes the five vertex distances, and RefreshChart marks the polygon
 * dirty so the new distances are redrawn; values written by SetIndividual are not shown until that
 * call.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class UiDonkuProfileIndiv : MonoBehaviour 
{
	/// <summary>
	/// Each value is an index into the polygon's vertex distance list, so this order must match the
	/// chart's vertex order.
	/// </summary>
	public enum IndividualIdx
	{
		Endurance = 0,
		Kindness, // = 1,
		Social, // = 2,
		Leader, // = 3,
		Creative, // = 4,
	}

	UIPolygon chart;

	void Awake ()
	{
		chart = ShortCut.GetComp<UIPolygon>(transform, "imgChart/chart");
	}

	// Use this for initialization
	void Start ()
	{
		McPet pet = PlayerDataManager.Instance.PlayerData.CurrentPet;
		InitImage();
	}

	void InitImage()
	{
		ShortCut.GetComp<Image>(transform, "imgChart/imgLeader/icon").sprite = CCSpriteController.Instance.getSpriteByName("sp004");
		ShortCut.GetComp<Image>(transform, "imgChart/imgSocial/icon").sprite = CCSpriteController.Instance.getSpriteByName("sp005");
		ShortCut.GetComp<Image>(transform, "imgChart/imgKindness/icon").sprite = CCSpriteController.Instance.getSpriteByName("sp006");
		ShortCut.GetComp<Image>(transform, "imgChart/imgEndurance/icon").sprite = CCSpriteController.Instance.getSpriteByName("sp007");
		ShortCut.GetComp<Image>(transform, "imgChart/imgCreative/icon").sprite = CCSpriteController.Instance.getSpriteByName("sp003");
	}

	public void SetIndividual(McPet pet)
	{
		// Adult and Teen use their own maximums; any other growth state falls back to the baby
		// maximum.
		if (pet.growthState == McPetDef.McPetGrowthState.Adult)
		{
			ApplyChartValue(IndividualIdx.Creative, pet.Creativity, GDSetting.datas["DONKU_CLSKE_ADULT_MAX"]);
			ApplyChartValue(IndividualIdx.Endurance, pet.Endurance, GDSetting.datas["DONKU_CLSKE_ADULT_MAX"]);
			ApplyChartValue(IndividualIdx.Kindness, pet.Kindness, GDSetting.datas["DONKU_CLSKE_ADULT_MAX"]);
			ApplyChartValue(IndividualIdx.Leader, pet.Leadership, GDSetting.datas["DONKU_CLSKE_ADULT_MAX"]);
			ApplyChartValue(IndividualIdx.Social, pet.Sociability, GDSetting.datas["DONKU_CLSKE_ADULT_MAX"]);
		}
		else if (pet.growthState == McPetDef.McPetGrowthState.Teen)
		{
			ApplyChartValue(IndividualIdx.Creative, pet.Creativity, GDSetting.datas["DONKU_CLSKE_TEEN_MAX"]);
			ApplyChartValue(IndividualIdx.Endurance, pet.Endurance, GDSetting.datas["DONKU_CLSKE_TEEN_MAX"]);
			ApplyChartValue(IndividualIdx.Kindness, pet.Kindness, GDSetting.datas["DONKU_CLSKE_TEEN_MAX"]);
			ApplyChartValue(IndividualIdx.Leader, pet.Leadership, GDSetting.datas["DONKU_CLSKE_TEEN_MAX"]);
			ApplyChartValue(IndividualIdx.Social, pet.Sociability, GDSetting.datas["DONKU_CLSKE_TEEN_MAX"]);
		}
		else
		{
			ApplyChartValue(IndividualIdx.Creative, pet.Creativity, GDSetting.datas["DONKU_CLSKE_BABY_MAX"]);
			ApplyChartValue(IndividualIdx.Endurance, pet.Endurance, GDSetting.datas["DONKU_CLSKE_BABY_MAX"]);
			ApplyChartValue(IndividualIdx.Kindness, pet.Kindness, GDSetting.datas["DONKU_CLSKE_BABY_MAX"]);
			ApplyChartValue(IndividualIdx.Leader, pet.Leadership, GDSetting.datas["DONKU_CLSKE_BABY_MAX"]);
			ApplyChartValue(IndividualIdx.Social, pet.Sociability, GDSetting.datas["DONKU_CLSKE_BABY_MAX"]);
		}
	}

    /// <summary>
    /// For example, current 30 with max 50 gives 0.6, and current 70 is held at 50 and gives 1;
    /// values below zero are not raised.
    /// </summary>
    void ApplyChartValue(IndividualIdx type, float current, float max)
    {
        // fix overflow value to 'max' constant
        float data = Mathf.Min(current, max);

        // convert into range of [0, 1]
        float value = data / max;
        chart.VerticesDistances[(int)type] = value;
    }

    public void RefreshChart()
    {
        // Marks the polygon for rebuild so distances changed through ApplyChartValue appear; call
        // it after SetIndividual.
        chart.SetAllDirty();
    }

	void Update ()
	{
	}
}
