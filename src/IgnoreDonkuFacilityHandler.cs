// A facility the player uses alone: no pet is sent to it; using it opens its scene, if it has one.
public class IgnoreDonkuFacilityHandler : FarmFacilityHandler
{
    protected override bool Use()
    {
        if (!CheckDependency())
        {
            return false;
        }

        OnSwitchScene();
        return true;
    }
}
