/*
 * A text-entry pop-up. Awake finds its controls by child path and wires the next button to report
 * kBtnTrue through OnAlertButtonDidClickEvent, but only when the field holds text; otherwise it
 * pushes an immediate confirm alert. The close button reports kBtnFalse. Start sets localized
 * labels after base.Start, and show and dismiss fade the whole canvas group over 0.3 seconds
 * before calling the base callbacks.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class EnterCodeHUD : HUD
{
    private InputField editText;
    private Button btnNext;
    private Button btnCancel;
    private Text txtName;
    private Text txtName2;
    private Text txtNext;

    public string Text
    {
        get { return editText.text; }
        set 
        {
            // Assignments made before Awake has found the field are silently dropped.
            if (editText != null)
            {
                editText.text = value;
            }  
        }
    }

    public override void Awake()
    {
        txtName = this.GetComp<Text>("Bg/Text2");
        txtName2 = this.GetComp<Text>("Bg/InputField/Placeholder");
        editText = this.GetComp<InputField>("Bg/InputField");
        btnNext = this.GetComp<Button>("Bg/BtnNext");
        txtNext = this.GetComp<Text>("Bg/BtnNext/Text");
        btnCancel = this.GetComp<Button>("Bg/BtnClose");

        btnNext.onClick.AddListener(() =>
        {
            McAppController.instance.SEManager.PlaySE("button_click");
            
            // An empty field leaves this pop-up open, and the alert is pushed on top of it for
            // immediate display.
            if (!string.IsNullOrEmpty(Text))
            {
                if (OnAlertButtonDidClickEvent != null) OnAlertButtonDidClickEvent(this, (int) HUDButtonType.kBtnTrue);
            }
            else
            {
                HUDController.createHUD(string.Empty, LanguageMgr.getText("common/alert/101"), HUDType.kConfirm)
                    .push(true);
            }
        });
        
        btnCancel.onClick.AddListener(() =>
        {
            McAppController.instance.SEManager.PlaySE("button_click");

            if (OnAlertButtonDidClickEvent != null) OnAlertButtonDidClickEvent(this, (int)HUDButtonType.kBtnFalse);
        });

        base.Awake();
    }

    public override void Start()
    {
        base.Start();
        txtName.text = LanguageMgr.getText("common/ar_unlock/tutorial02");
        txtName2.text = LanguageMgr.getText("common/ar_unlock/tutorial03");
        txtNext.text = LanguageMgr.getText("common/next");
    }

    public override void show()
    {
        gameObject.SetActive(true);
        // Alpha is reset to 0 first so the fade always starts from fully transparent.
        canvasGroup.alpha = 0f;
        canvasGroup.DOFade(1f, 0.3f).SetEase(Ease.InSine).OnComplete(showCallBack);
    }

    public override void dismiss()
    {
        canvasGroup.DOFade(0f, 0.3f).SetEase(Ease.OutSine).OnComplete(hideCallBack);
    }
}
