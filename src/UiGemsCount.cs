/*
 * Shows the player's gem count on a button that opens the purchase HUD in Gems mode. The count is
 * drawn in Start and redrawn whenever player data reports a "Gem" change; the subscription made in
 * Start is removed in OnDestroy.
 */
using UnityEngine;

using UnityEngine.UI;

public class UiGemsCount : MonoBehaviour {

    McButton btnGems;
    Text txtGems;

    void Awake()
    {
        btnGems = ShortCut.GetComp<McButton>(this.transform, "btnGem");
        txtGems = ShortCut.GetComp<Text>(this.transform, "btnGem/Text");
    }

	// Use this for initialization
	void Start () {

        btnGems.AddOnClickListener(delegate (FENSALIXButtonBase a) {
            // Builds a custom IapHUD and switches it to the gems view before pushing it.
            HUD hud = HUDController.createHUD("", "", "IapHUD", HUD.HUDType.kCustom);
            ((IapHUD)hud).SetUiMode(IapHUD.UiMode.Gems);
            HUDController.Instance.pushHUD(hud);
        });

        UpdateGems();

        // Subscribes after the first draw, so the label is correct even if no change event
        // arrives.
        PlayerDataManager.Instance.PlayerData.OnPlayerDataChanged += refreshPlayerData;
	}

    public void refreshPlayerData(string key)
    {
        // Ignores every other data key.
        if (key.Equals("Gem"))
        {
            UpdateGems();
        }
    }

    void UpdateGems()
    {
        txtGems.text = PlayerDataManager.Instance.PlayerData.Gems.ToString();
    }

	// Update is called once per frame
	void Update ()
    {
	
	}

    void OnDestroy()
    {
        // Undoes the Start subscription, so the data object stops calling this component after it
        // is destroyed.
        PlayerDataManager.Instance.PlayerData.OnPlayerDataChanged -= refreshPlayerData;
    }
}
