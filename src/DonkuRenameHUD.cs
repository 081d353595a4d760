/*
 * Name-entry popup whose next button reports OnAlertButtonDidClickEvent with value 2 when the
 * upper-cased input is not empty and shows a pushed alert otherwise. SetNameTextLang must be
 * called before Start to replace the default label, while SetDefaultName only takes effect after
 * Awake has found the input field.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DonkuRenameHUD : HUD
{
    private InputField editText;
    private Button btnNext;
    private Text txtName;
    private Text txtNext;
    private string namelabel = string.Empty;

    public override void Awake()
    {
        txtName = GetComp<Text>("Bg/Text");
        editText = GetComp<InputField>("Bg/InputField");
        btnNext = GetComp<Button>("Bg/BtnNext");
        txtNext = GetComp<Text>("Bg/BtnNext/Text");
        btnNext.onClick.AddListener(delegate
        {
            McAppController.instance.SEManager.PlaySE("button_click", false);
            // Length is checked on the upper-cased text, which empties only when the input is
            // empty.
            if (getText().Length > 0)
            {
                if (OnAlertButtonDidClickEvent != null)
                {
                    OnAlertButtonDidClickEvent(this, 2); // callback to next phase.
                }
            }
            else
            {
                HUDController.createHUD(string.Empty, LanguageMgr.getText("common/alert/101"), HUD.HUDType.kConfirm).push(true);
            }
        });
        base.Awake();
    }

    public override void Start()
    {
        base.Start();
        // An empty label falls back to the localized pet-name text.
        if (string.IsNullOrEmpty(namelabel))
            txtName.text = LanguageMgr.getText("common/profile/petname");
        else
            txtName.text = namelabel;

        txtNext.text = LanguageMgr.getText("common/next");
    }

    public override void show()
    {
        base.gameObject.SetActive(true);
        this.canvasGroup.alpha = 0;
        this.canvasGroup.DOFade(1f, 0.3f).SetEase(Ease.Linear)
            .OnComplete(delegate { this.showCallBack(); });
    }

    public override void dismiss()
    {
        this.canvasGroup.DOFade(0f, 0.3f).SetEase(Ease.InBack)
            .OnComplete(delegate { this.hideCallBack(); });
    }

    public void SetDefaultName(string s)
    {
        // Before Awake the field is null and the call does nothing.
        if (editText != null)
        {
            editText.text = s;
        }
    }

    public string getText()
    {
        // Callers always get upper case, e.g. "bob" becomes "BOB".
        return editText.text.ToUpper();
    }

    public void SetNameTextLang(string s)
    {
        namelabel = s;
    }
}
