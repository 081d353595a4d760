/*
 * A result pop-up showing one item turned into a number of another. setData sets both icons and
 * quantities, and the confirm button calls hideCallBack directly, skipping dismiss.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FragmentHUD : HUD
{
    private Image imgGet;
    private Image imgTo;
    private Text txtFromQuantity;
    private Text txtToQuantity;
    private Button btnConfirm;

    public override void Awake()
    {
        base.Awake();
        imgGet = this.GetComp<Image>("Bg/Content/ImgFrom");
        imgTo = this.GetComp<Image>("Bg/Content/ImgTo");
        txtFromQuantity = this.GetComp<Text>("Bg/Content/ImgFrom/Text");
        txtToQuantity = this.GetComp<Text>("Bg/Content/ImgTo/Text");
        btnConfirm = this.GetComp<Button>("Bg/Buttons/BtnConfirm");

        btnConfirm.onClick.AddListener(() =>
        {
            hideCallBack();
        });

        string text = LanguageMgr.getText("common/alert/confirm");
        // When the lookup hands back its own key, the label falls back to a fixed English word.
        if(text == "common/alert/confirm")
        {
            text = "CONFIRM";
        }
        btnConfirm.GetComponentInChildren<Text>().text = text;
    }

    public override void Start()
    {
        base.Start();
    }

    public override void setData(Dictionary<string, object> datas)
    {
        // Both IDs are checked, but count is read unchecked, so it must also be present as an int.
        if (datas != null && datas.ContainsKey("fromItemID") && datas.ContainsKey("toItemID"))
        {
            int id_1 = (int)datas["fromItemID"];
            int id_2 = (int)datas["toItemID"];
            int count = (int)datas["count"];

            imgGet.sprite = CCSpriteController.Instance.getSpriteByName(McUtils.GetItemSpriteName(id_1));
            imgTo.sprite = CCSpriteController.Instance.getSpriteByName(McUtils.GetItemSpriteName(id_2));

            // The source side always reads "x 1"; the target reads "x" plus count, e.g. "x3" for
            // 3.
            txtFromQuantity.text = "x 1";
            txtToQuantity.text = "x" + count;
        }
    }

    private void Update()
    {

    }
}
