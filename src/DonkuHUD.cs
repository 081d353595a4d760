/*
 * Builds a modal alert whose title and body text are set from outside and whose height follows the
 * length of the body. Awake binds the widgets, wires the yes, no, confirm and close buttons to
 * OnAlertButtonDidClickEvent with the codes 1, 0, 2 and 3, and sets default labels; setData can
 * replace those labels afterwards. setContent writes the texts and sizes the scroll area, and
 * updateHUD shows the buttons that match the HUD type. Both end in updateHUDSize, which picks the
 * dialog height and whether the body scrolls.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DonkuHUD : HUD
{
    const float YOffset = 30;
    const float yContentOffset = 80f;
    const float minDescSize = 88f;
    Text txtTitle, txtDesc;
    ScrollRect scrollrect;
    RectTransform content;

    /// <summary>
    /// These are the height bounds for the whole dialog; its width stays 542 in every case.
    /// </summary>
    Vector2 minSize = new Vector2(542, 260);
    Vector2 maxSize = new Vector2(542, 427);




    RectTransform btnGroup;
    Button btnYES, btnNO , BtnConfirm;
    Button btnClose;
    Text txtYes, txtNo, txtComfirm;

    public override void Awake()
    {
        content = GetComp<RectTransform>("Bg");
        txtTitle = GetComp<Text>("Bg/Title");
        txtDesc = GetComp<Text>("Bg/ContentContainer/Container/Text");
        scrollrect = GetComp<ScrollRect>("Bg/ContentContainer");
        btnGroup = GetComp<RectTransform>("Bg/Buttons");
        btnYES = GetComp<Button>("Bg/Buttons/BtnYes");
        btnNO = GetComp<Button>("Bg/Buttons/BtnNo");
        btnClose = GetComp<Button>("Bg/BtnClose");
        txtYes = GetComp<Text>("Bg/Buttons/BtnYes/Text");
        txtNo = GetComp<Text>("Bg/Buttons/BtnNo/Text");
        txtComfirm = GetComp<Text>("Bg/Buttons/BtnConfirm/Text");
        BtnConfirm = GetComp<Button>("Bg/Buttons/BtnConfirm");
        btnYES.onClick.AddListener(delegate () {
            McAppController.instance.SEManager.PlaySE("ok", false);
            OnAlertButtonDidClickEvent(this,1);
        });
        btnNO.onClick.AddListener(delegate () {
            McAppController.instance.SEManager.PlaySE("cancel", false);
            OnAlertButtonDidClickEvent(this, 0);
        });
        BtnConfirm.onClick.AddListener(delegate () {
            McAppController.instance.SEManager.PlaySE("button_click", false);
            OnAlertButtonDidClickEvent(this, 2);
        });
        btnClose.onClick.AddListener(delegate ()
        {
            McAppController.instance.SEManager.PlaySE("button_click", false);
            OnAlertButtonDidClickEvent(this, 3);
        });

        var textYes = LanguageMgr.getText("common/alert/yes");
        var textNo = LanguageMgr.getText("common/alert/no");
        var textConfirm = LanguageMgr.getText("common/alert/confirm");

        // A lookup that returns its own key is treated as untranslated, so the English word is
        // used instead.
        if (textYes == "common/alert/yes") textYes = "YES";
        if (textNo == "common/alert/no") textNo = "NO";
        if (textConfirm == "common/alert/confirm") textConfirm = "CONFIRM";

        setButtonText(textYes, textNo, textConfirm);

        base.Awake();
    }

    public override void Start()
    {
        base.Start();
    }

    public override void setData(Dictionary<string, object> datas)
    {
        // A null dictionary keeps the default labels. Each key present replaces one label,
        // upper-cased like the defaults.
        if (datas == null) return;
        object obj;
        if (datas.TryGetValue("yesText", out obj))
        {
            txtYes.text = obj.ToString().ToUpper();
        }
        if (datas.TryGetValue("noText", out obj))
        {
            txtNo.text = obj.ToString().ToUpper();
        }
        if (datas.TryGetValue("confirmText", out obj))
        {
            txtComfirm.text = obj.ToString().ToUpper();
        }
    }

    public override void setContent(string title, string desc)
    {
        txtTitle.text = title;
        txtDesc.text = desc;
        // The scroll viewport keeps the text's width and takes the text's preferred height clamped
        // to 88..213.5 (half of 427). For example, 300 becomes 213.5 and 40 becomes 88.
        scrollrect.GetComponent<RectTransform>().sizeDelta = new Vector2(
                                                                 txtDesc.rectTransform.rect.size.x,
                                                                     txtDesc.preferredHeight > maxSize.y/2f ? maxSize.y/2f : (
                                                                     txtDesc.preferredHeight < minDescSize ? minDescSize : txtDesc.preferredHeight)

                                                                     );
        updateHUDSize();
    }

    public void setButtonText(string btnYes, string btnNo,string btnConfirm)
    {
        txtYes.text = btnYes.ToUpper();
        txtNo.text = btnNo.ToUpper();
        txtComfirm.text = btnConfirm.ToUpper();
    }

    public override void updateHUD()
    {
        // kCustom hides every button, and any type not listed leaves the buttons as they were.
        // Resizing runs afterwards in every case.
        switch (Type)
        {
            case HUDType.kCustom:
                BtnConfirm.gameObject.SetActive(false);
                btnYES.gameObject.SetActive(false);
                btnNO.gameObject.SetActive(false);
                btnClose.gameObject.SetActive(false);
                break;
            case HUDType.kConfirm:
                BtnConfirm.gameObject.SetActive(true);
                btnYES.gameObject.SetActive(false);
                btnNO.gameObject.SetActive(false);
                btnClose.gameObject.SetActive(false);
                break;
            case HUDType.kTrueFalse:
                BtnConfirm.gameObject.SetActive(false);
                btnYES.gameObject.SetActive(true);
                btnNO.gameObject.SetActive(true);
                btnClose.gameObject.SetActive(false);
                break;
            case HUDType.kTrueFalseClose:
                BtnConfirm.gameObject.SetActive(false);
                btnYES.gameObject.SetActive(true);
                btnNO.gameObject.SetActive(true);
                btnClose.gameObject.SetActive(true);
                break;
        }

		updateHUDSize ();

    }

    public void updateHUDSize(){
		// The body's growth beyond its 88-point minimum is added to the 260-point minimum dialog,
		// so a preferred height of 150 gives 322.
		float defaultHeight = minSize.y + txtDesc.preferredHeight - minDescSize;
        // Only bodies taller than 255 points push past 427. The dialog is then capped at 427 and
        // the body becomes scrollable. Shorter bodies are shown whole with scrolling off, and
        // bodies under 88 still get the 260 minimum.
        if (defaultHeight > maxSize.y) {
            content.sizeDelta = maxSize;
            scrollrect.enabled = true;
        } else if (defaultHeight < minSize.y) {
            content.sizeDelta = minSize;
            scrollrect.enabled = false;
        } else {
            content.sizeDelta = new Vector2 (maxSize.x, defaultHeight);
            scrollrect.enabled = false;
        }
		// Every resize moves the scrolled content back to its anchored origin, so no earlier
		// scroll offset carries over.
		scrollrect.content.anchoredPosition = new Vector2 (0, 0);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
