/*
 * Shows the player's money on a button that opens the purchase HUD in Money mode. The count is
 * drawn in Start and redrawn on each "Money" change event, and a sound plays when the amount goes
 * up. The subscription made in Start is removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiGoldCount : MonoBehaviour {

    McButton btnGold;
    Text txtGold;
    /// <summary>
    /// Last amount shown, kept so that refreshPlayerData can tell gains from losses.
    /// </summary>
    int currentMoney;
	
    void Awake()
    {
        btnGold = ShortCut.GetComp<McButton>(this.transform, "BtnGoldCount");
        txtGold = ShortCut.GetComp<Text>(this.transform, "BtnGoldCount/Text");
    }

	// Use this for initialization
	void Start () {

        btnGold.AddOnClickListener(delegate(FENSALIXButtonBase a) {
            HUD hud = HUDController.createHUD("", "", "IapHUD", HUD.HUDType.kCustom);
            ((IapHUD)hud).SetUiMode(IapHUD.UiMode.Money);
            HUDController.Instance.pushHUD(hud);
        });

        UpdateMoney();

        PlayerDataManager.Instance.PlayerData.OnPlayerDataChanged += refreshPlayerData;
    }

    public void refreshPlayerData(string key)
    {
        if (key.Equals("Money"))
        {
            // Plays the sound only when the new amount is above the shown one: going from 100 to
            // 150 plays it, from 150 to 100 does not.
            if(PlayerDataManager.Instance.PlayerData.Money > currentMoney)
            {
                McAppController.instance.SEManager.PlaySE("get_money");
            }
            UpdateMoney();
        }
    }

    void UpdateMoney()
    {
        // Updates the cached amount together with the label, so the next comparison starts from
        // what is on screen.
        currentMoney = PlayerDataManager.Instance.PlayerData.Money;
        txtGold.text = currentMoney.ToString();
    }

	// Update is called once per frame
	void Update ()
    {
	
	}

    void OnDestroy()
    {
        PlayerDataManager.Instance.PlayerData.OnPlayerDataChanged -= refreshPlayerData;
    }
}
