/*
 * Shows the PVP winner: SetWinner sets the cached child Icon image to the sprite named after the
 * winner plus "_tennis", at native size.
 */
using UnityEngine;

public class TennisUIPvpFinish : MonoBehaviour
{
	private UnityEngine.UI.Image icon;

	private void Awake()
	{
		this.icon = ShortCut.GetComp<UnityEngine.UI.Image>(base.transform, "Icon");
	}

	private void Start()
	{
	}

	public void SetWinner(string imageName)
	{
		Debug.Log("SetWinner "+imageName);
		this.icon.sprite = CCSpriteController.Instance.getSpriteByName(imageName+"_tennis");
		this.icon.SetNativeSize();
	}

	private void Update()
	{
	}
}
