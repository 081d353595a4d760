/*
 * Top bar showing money, gems and water. It also opens the purchase screen in money or gems mode
 * from the two buttons. Awake wires the buttons and subscribes to player data changes. Start fills
 * every value, and each later change key refreshes only the matching display. OnDestroy removes
 * the subscription.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class TopCurrencyTitle : FENSALIXBaseObject
{
    Text txtGems;
    Text txtWater;
    Text txtWaterTotal;
    Text txtMoney;
    McButton btnGold;
    McButton btnGems;


    void Awake()
    {
        txtMoney = GetComp<Text>("BtnGoldCount/Text");
        btnGold = GetComp<McButton>("BtnGoldCount");
        btnGold.AddOnClickListener((a) =>
          {
              // Builds the purchase screen by name, switches it to money mode and then pushes it;
              // the cast assumes the created object is an IapHUD.
              var hd = HUDController.createHUD(string.Empty, string.Empty, "IapHUD", HUD.HUDType.kCustom);
              ((IapHUD)hd).SetUiMode(IapHUD.UiMode.Money);
              HUDController.Instance.pushHUD(hd);
          });
        btnGems = GetComp<McButton>("GemGroup/btnGem");
        btnGems.AddOnClickListener((a) =>
        {
            var hd = HUDController.createHUD(string.Empty, string.Empty, "IapHUD", HUD.HUDType.kCustom);
            ((IapHUD)hd).SetUiMode(IapHUD.UiMode.Gems);
            HUDController.Instance.pushHUD(hd);
        });
        txtGems = GetComp<Text>("GemGroup/btnGem/Text");
        txtWater = GetComp<Text>("WaterGroup/water/txtCount");
        txtWaterTotal = GetComp<Text>("WaterGroup/water/txtTotal");
        // Subscribes in Awake and unsubscribes in OnDestroy, so the handler stops being called
        // once this object is gone.
        PlayerDataManager.Instance.PlayerData.OnPlayerDataChanged += refreshPlayerData;
    }

    void Start()
    {
        // An empty key takes the refresh-everything branch below.
        refreshPlayerData(string.Empty);

    }

    void refreshPlayerData(string key)
    {
        // Each key updates only its own display; a key that matches none of these and is not empty
        // changes nothing.
        if (key.Equals("Money"))
        {
            setMoney(PlayerDataManager.Instance.PlayerData.Money);
        }
        if (key.Equals("Gem"))
        {
            SetGem(PlayerDataManager.Instance.PlayerData.Gems);
        }
        if (key.Equals("Water"))
        {
            refreshPlayerWater();
        }
        // Empty or null is the full refresh, but a null key would throw at the first Equals call
        // above.
        if (string.IsNullOrEmpty(key))
        {
            refreshPlayerWater();
            SetGem(PlayerDataManager.Instance.PlayerData.Gems);
            setMoney(PlayerDataManager.Instance.PlayerData.Money);
        }
    }

    void OnDestroy()
    {
        PlayerDataManager.Instance.PlayerData.OnPlayerDataChanged -= refreshPlayerData;
    }

    void setMoney(int money)
    {
        txtMoney.text = money.ToString();
    }

    void refreshPlayerWater()
    {
        // Zero or negative water is drawn in red; the maximum is always shown next to it.
        if (PlayerDataManager.Instance.PlayerData.Water <= 0)
        {
            txtWater.text = string.Format("<color=#ff0000ff>{0}</color>", PlayerDataManager.Instance.PlayerData.Water);
        }
        else
        {
            txtWater.text = string.Format("{0}", PlayerDataManager.Instance.PlayerData.Water);
        }
        txtWaterTotal.text = PlayerDataManager.Instance.PlayerData.MaxWater.ToString();

    }

    void SetGem(int gem)
    {
        txtGems.text = gem.ToString();
    }



}
