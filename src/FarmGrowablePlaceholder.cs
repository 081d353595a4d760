/*
 * An empty plot that starts planting. A tap with no farm item selected and planting allowed
 * records this plot in a static shared by all plots. It then either paints the preselected plant
 * at once or opens the shop HUD. Plant later uses that recorded plot and replaces it with the
 * chosen template if water is above zero.
 */
using UnityEngine;
using System;

public class FarmGrowablePlaceholder : IgnoreDonkuFacilityHandler
{
    static FarmGrowablePlaceholder previousSelectedHolder;
    public static int selectedGrowableId = 0;

    public FarmItemTemplate template { get { return parent.Template; } }

    public override void Initialize(bool firstRun)
    {
        templateId = template.Id;
        if(firstRun)
            TutorialMgr.instance.CheckFirstRunTutorial(McDef.TutorialId.grow_harvest);
    }

	public static bool Plant(int farmId)
	{
		if (!previousSelectedHolder) return false;
		var success = previousSelectedHolder.SpawnFarm(farmId);
		// Cleared even on failure, so every Plant call needs a fresh tap on a plot.
		previousSelectedHolder = null;
		return success;
	}

	public bool SpawnFarm(int templateId) {
		var water = PlayerDataManager.Instance.PlayerData.Water;
		// Water only gates planting here, and the amount is recomputed after the replacement.
		if (water > 0) {
			var farmManager = parent.farmManager as FarmManager;
			parent.Replace(templateId);
			farmManager.UpdateWaterAmount();
			return true;
		}
		NotificationHelper.Instance.notice("Event/WaterNotEnoughEvent");
		return false;
	}

    public override bool OnClick ()
    {
		// A selected farm item, meaning a non-negative id, takes precedence over planting.
		if (parent.farmManager.SelectedItemId >= 0) return false;
        McAppController.instance.SEManager.PlaySE("select", false);
        if (!GetInteractionEnabled(0))
        {
            // The not-allowed notice appears only when the pet's growth state is the reason.
            if(!IsAllowed(PlayerDataManager.Instance.PlayerData.CurrentPet.growthState))
                ShowNotAllowed();
            return false;
        }
		return Use ();
	}

	protected override bool Use ()
	{
		previousSelectedHolder = this;

        if (selectedGrowableId > 0)
        {
            // If painting fails, the preselection is cleared and the mode returns to plain farm.
            if (!FarmShopHUD.PaintPlant(selectedGrowableId))
            {
                selectedGrowableId = 0;
                GameWorld.Instance.CurGameMode = global::GameWorld.GameMode.kGameModeFarm;
            }
            return true;
        }

        HUD modeHud = HUDController.createHUD(string.Empty, string.Empty, "FarmShopHUD", HUD.HUDType.kCustom);
        HUDController.Instance.pushHUD(modeHud);
		return true;
    }
}
