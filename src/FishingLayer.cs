/*
 * Fishing screen with a back button and a hit button whose handler does nothing. Leaving the
 * screen returns the pet and the game mode to farming.
 */
using UnityEngine;
using UnityEngine.UI;

internal class FishingLayer : DonkuSubLayer
{
	private UICustomButtonBase btnBack;

	[SerializeField]
	private Button hitButton;

	public override void Awake()
	{
		base.Awake();
		btnBack = GetComp<UICustomButtonBase>("BtnBack");
		btnBack.SetOnClickCallback(back);
		hitButton.onClick.AddListener(Click);
		btnBack.enable = true;
	}

	public override void show()
	{
		base.show();
		Debug.Log("Show Fishing Layer");
	}

	public override void back()
	{
		base.back();
		DonkuCommonBehavior displayNew = GameWorld.Instance.Pet.DisplayNew;
		displayNew.IsCalled = false;
		// A pet that is fishing just stops. One still on its way is told to cancel and finish
		// moving.
		if (displayNew.IsFishing)
		{
			displayNew.IsFishing = false;
		}
		else
		{
			displayNew.IsCancelGoingFacility = true;
			displayNew.finishMoving = true;
		}
		GameWorld.Instance.CurGameMode = GameWorld.GameMode.kGameModeFarm;
	}

	private void Click()
	{
	}
}
