/*
 * Drives the bedroom's sleep particles and pet icon from the pets' sleep state. Start hooks
 * SleepEffect to every pet's sleep and wake events, and OnDestroy unhooks them. SleepEffect also
 * runs on start and on use, and it stores whether any pet sleeps in sleepState, which Use reads.
 */
using System.Linq;
using LitJson;
using UnityEngine;

public class BedRoomHandler : FarmFacilityHandler
{
	[SerializeField] ParticleSystem sleepEff;

	private bool sleepState;

	public override bool Removable
	{
		// This bedroom is removable only while more than one bedroom exists, so the last one
		// stays.
		get { return parent.farmManager.Instances.Count(instance => instance && instance.Handler is BedRoomHandler) > 1; }
	}

	protected override bool Use()
	{
		// 수면 중이 아닌데 운동 중인 경우
		if (sleepState == false && PlayerDataManager.Instance.PlayerData.CurrentPet.ExerciseId > 0)
		{
			return false;
		}
		else
		{
			return OnSwitchScene(PlayerDataManager.Instance.PlayerData.CurrentPet.UID);
		}
	}

	
	void Start()
	{
		var playerData = PlayerDataManager.Instance.PlayerData;
		foreach(var pet in playerData.PetList)
		{
			pet.OnSleep += Sleep;
			pet.OnAwake += WakeUp;
		}

		SleepEffect();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		var playerData = PlayerDataManager.Instance.PlayerData;
		foreach (var pet in playerData.PetList)
		{
			pet.OnSleep -= Sleep;
			pet.OnAwake -= WakeUp;
		}
	}

	public override bool GetInteractionEnabled(int id)
	{
		return id == 0;
	}

	public override void OnUse(DonkuCommonBehavior donku)
	{
		donku.gameObject.SetActive(false);
		SleepEffect();
	}

	public override void OnReset(DonkuCommonBehavior donku)
	{
		donku.gameObject.SetActive(true);
	}

	private void SleepEffect()
	{
		var activateEffect = false;

		var playerManager = PlayerDataManager.Instance;
		if (playerManager != null && playerManager.hasPlayerProfile)
		{
			foreach (var pet in playerManager.PlayerData.PetList)
			{
				if(pet.IsSleeped)
				{
					activateEffect = true;
					break;
				}
			}
		}

		sleepEff.SetEnableEmission(activateEffect);


		// 수면 상태 일때 펫 아이콘 안보이게 처리
		var homeLayer = HomeLayer.instance; 
		if (homeLayer)
		{
			// The icon follows only the current pet, while the emission follows whether any pet
			// sleeps.
			homeLayer.PetStatus.ActivePetIcon(!playerManager.PlayerData.CurrentPet.IsSleeped);
		}

		// Use reads this, so an exercising pet can still enter the scene while any other pet is
		// asleep.
		sleepState = activateEffect;
	}

	private void Sleep(McPet pet)
	{
		SleepEffect();
	}
	private void WakeUp(McPet pet)
	{
		SleepEffect();
	}
}
