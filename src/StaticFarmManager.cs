using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// The fixed facilities of a scene outside the farm (e.g. the gym): its child facility handlers
// register with it instead of with a placed farm item.
public class StaticFarmManager : MonoBehaviour
{
    readonly List<FarmFacilityHandler> facilities = new List<FarmFacilityHandler>();

    void Start()
    {
        facilities.AddRange(GetComponentsInChildren<FarmFacilityHandler>(true));
        foreach (var facility in facilities)
        {
            facility.Register(this);
        }
    }

    // The facility a pet is using now, or null.
    public FarmFacilityHandler GetInUseFacilitie()
    {
        return facilities.FirstOrDefault(facility => facility.IsUsing);
    }
}
