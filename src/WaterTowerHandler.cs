/// <summary>
/// Passive facility that can't be interacted with or used. Placing it for the first time and
/// removing it both make the farm recompute its water amount.
/// </summary>
public class WaterTowerHandler : FarmFacilityHandler
{
    public override void Initialize(bool firstRun)
    {
        templateId = template.Id;
        if (firstRun)
        {
            (parent.farmManager as FarmManager).UpdateWaterAmount();
        }
    }

    public override bool GetInteractionEnabled(int id)
    {
        return false;
    }

    protected override bool Use()
    {
        return false;
    }

    public override void OnRemove()
    {
        (parent.farmManager as FarmManager).UpdateWaterAmount();
    }
}
