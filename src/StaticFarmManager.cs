using System.Collections.Generic;
using System.Linq;
using Donku.Quest.Controller;
using UnityEngine;

// The fixed facilities of a scene outside the farm (e.g. the gym): its child facility handlers
// register with it instead of with a placed farm item. A tap on one clicks it, and a pet exercises
// on it with no farm instance.
public class StaticFarmManager : MonoBehaviour
{
    readonly List<FarmFacilityHandler> facilities = new List<FarmFacilityHandler>();

    void Start()
    {
        facilities.AddRange(GetComponentsInChildren<FarmFacilityHandler>(true));
        foreach (var facility in facilities)
        {
            facility.Register(this);
            var handler = facility;
            RaycastColliderCamera.RegisterTarget(Camera.main, facility.GetComponent<Collider>(), (hit, touchId, touchState) =>
                (touchState & TouchState.NormalStateMask) == TouchState.StartTouch && handler.OnClick() ? TouchHandledState.Handled : TouchHandledState.NonBlocked);
        }

        foreach (var pet in PlayerDataManager.Instance.PlayerData.PetList)
        {
            if (pet.ExerciseId > 0 && pet.ExerciseInstanceId <= 0)
            {
                SetUsing(pet, true);
            }
            pet.OnExerciseDone += OnExerciseDone;
        }
    }

    void OnDestroy()
    {
        if (PlayerDataManager.Instance == null)
            return;

        foreach (var pet in PlayerDataManager.Instance.PlayerData.PetList)
        {
            pet.OnExerciseDone -= OnExerciseDone;
        }
    }

    // The facility a pet is using now, or null.
    public FarmFacilityHandler GetInUseFacilitie()
    {
        return facilities.FirstOrDefault(facility => facility.IsUsing);
    }

    // Starts the current pet's exercise on a tapped facility as DonkuCommonBehavior.SelectFacility
    // sets it, with no farm instance.
    public bool StartExercise(FarmFacilityHandler facility)
    {
        var pet = PlayerDataManager.Instance.PlayerData.CurrentPet;
        if (pet.ExerciseId > 0 || facility.Facility.Time <= 0)
            return false;

        QuestManager.Instance.checkQuestCondition((int)DonkuQuestCatagory.UsingFacility, pet.UID, facility.template.Id);
        pet.EndExerciseTime = facility.Facility.Time;
        pet.ExerciseId = facility.Facility.ID;
        pet.ExerciseInstanceId = -1;
        pet.playerData.requireSync = true;
        SetUsing(pet, true);
        return true;
    }

    // Fires before the exercise's id is cleared, so the pet's facility is still known.
    void OnExerciseDone(McPet pet)
    {
        if (pet.ExerciseInstanceId <= 0)
        {
            SetUsing(pet, false);
        }
    }

    void SetUsing(McPet pet, bool isUsing)
    {
        var facility = facilities.FirstOrDefault(f => f.Facility != null && f.Facility.ID == pet.ExerciseId);
        if (!facility)
            return;

        facility.SetUsing(pet.growthState, isUsing);
        if (isUsing)
            facility.InUseDonkus.Add(pet.UID);
        else
            facility.ResetInUseDonku(pet.UID);
        facility.UpdatePointerState();
    }
}
