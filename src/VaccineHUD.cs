/*
 * Shows a yes/no purchase prompt for item 1. Awake wires the buttons and fills the text from
 * static item data and localization. When the player's money is below the absolute cost, Awake
 * disables Yes and turns the cost red. Yes reports 1 and No reports 0 through
 * OnAlertButtonDidClickEvent. Start sets the sprites and button labels.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class VaccineHUD : HUD
{
    Button btnYes;
    Button btnNo;
    Text txtTitle;
    Text txtDesc;
    Text txtCost;

    public override void Awake()
    {
        base.Awake();
        btnYes = ShortCut.GetComp<Button>(transform, "Bg/Buttons/BtnYes");
        btnNo = ShortCut.GetComp<Button>(transform, "Bg/Buttons/BtnNo");
        txtTitle = ShortCut.GetComp<Text>(transform, "Bg/Content/txtTitle");
        txtDesc = ShortCut.GetComp<Text>(transform, "Bg/Content/txtDesc");
        txtCost = ShortCut.GetComp<Text>(transform, "Bg/Content/Coins/txtCost");

        btnYes.onClick.AddListener(()=> {
            McAppController.instance.SEManager.PlaySE("button_click", false);
            // Money is checked again on click against the cost's absolute value, so the result is
            // the same whether the cost is stored as positive or negative.
            if (PlayerDataManager.Instance.PlayerData.Money >= Math.Abs(StaticDataManager.Instance.GetItemData(1).Cost))
            {
                OnAlertButtonDidClickEvent(this, 1);
            }
        });

        btnNo.onClick.AddListener(() => {
            McAppController.instance.SEManager.PlaySE("cancel", false);
            OnAlertButtonDidClickEvent(this, 0);
        });

        ItemData data = StaticDataManager.Instance.GetItemData(1);
        this.txtTitle.text = LanguageMgr.getText("common/item/1");
        this.txtDesc.text = LanguageMgr.getText("common/item_desc/1");
        // Shows the stored cost as it is, including its sign.
        this.txtCost.text = string.Format("{0}", data.Cost);

        // The affordability state is set only here in Awake and does not refresh while the prompt
        // stays open.
        if (PlayerDataManager.Instance.PlayerData.Money < Math.Abs(StaticDataManager.Instance.GetItemData(1).Cost))
        {
            this.btnYes.interactable = false;
            this.txtCost.color = Color.red;
        }
        else
        {
            this.btnYes.interactable = true;
            this.txtCost.color = Color.white;
        }
    }

    public override void Start()
    {
        base.Start();

        InitImage();
    }

    void InitImage()
    {
        
        GetComp<Image>("Bg/Content/Icon").sprite = CCSpriteController.Instance.getSpriteByName("sp001");
        GetComp<Image>("Bg/Content/Coins").sprite = CCSpriteController.Instance.getSpriteByName("sp002");

        btnYes.GetComponentInChildren<Text>().text = LanguageMgr.getText("common/alert/yes");
        btnNo.GetComponentInChildren<Text>().text = LanguageMgr.getText("common/alert/no");        
    }

    private void Update()
    {
    }



}
