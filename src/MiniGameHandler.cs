/*
 * Switches scene for the current pet's UID each time the facility is used.
 */
using LitJson;
using UnityEngine;

public class MiniGameHandler : FarmFacilityHandler
{
	protected override bool Use()
	{
		return OnSwitchScene(PlayerDataManager.Instance.PlayerData.CurrentPet.UID);
	}
}
