/*
 * Settings popup. Awake reads the current quality level, subscribes to Facebook and language
 * events, finds the controls, and wires the close and website buttons; Start wires the toggles,
 * the quality slider and the language button, then fills every label through updateText. The
 * slider only changes a local value, which dismiss writes to QualityMgr. The Facebook handlers are
 * removed when the closing fade ends and again in OnDestroy, while the language handler is removed
 * only in OnDestroy.
 */
using System;
using DG.Tweening;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class DonkuSettingHUD : HUD
{
    private SettingToggleGroup btnMusic;
    private SettingToggleGroup btnFx;
    private SettingToggleGroup btnNofitication;
    private SettingToggleGroup btnAR;
    private Button btnHelp;
    private Button btnCredits;
    private Button btnFacebook;

    private Text lblSetting;
    private Button btnClose;

    private Button btnWebsite;
    private Slider sliderQuality;
    private Button btnLang;
    private Text txtLang;
    private Text txtLangTitle;
    /// <summary>
    /// Holds the slider's level as an int cast to and from McDef.QualityLv; QualityMgr only
    /// receives it in dismiss.
    /// </summary>
    private int _currentQuality = 1;

    public override void Awake()
    {
        _currentQuality = (int)QualityMgr.Instance.QualityLv;

        FacebookMgr.Instance.OnLoginFacebook += OnLoginFacebook;
        FacebookMgr.Instance.OnGetFacebookInfo += OnGetFacebookInfo;
        LanguageMgr.Instance.OnLangChanged += OnLangChanged;
        lblSetting = GetComp<Text>("Bg/Title");
        btnClose = GetComp<Button>("Bg/BtnClose");
        btnMusic = GetComp<SettingToggleGroup>("Bg/Toggles/Music");
        btnFx = GetComp<SettingToggleGroup>("Bg/Toggles/Sound");
        btnNofitication = GetComp<SettingToggleGroup>("Bg/Toggles/Push");

        btnLang = GetComp<Button>("Bg/Toggles/Language/Button");
        txtLang = GetComp<Text>("Bg/Toggles/Language/Button/Text");
        txtLangTitle = GetComp<Text>("Bg/Toggles/Language/Label/Text");

        btnAR = GetComp<SettingToggleGroup>("Bg/Toggles/AR");
        btnHelp = GetComp<Button>("Bg/BtnHelp");
        btnCredits = GetComp<Button>("Bg/BtnCredit");
        btnFacebook = GetComp<Button>("Bg/BtnFacebook");

        sliderQuality = GetComp<Slider>("Bg/Toggles/Quality/Slider");

        btnWebsite = GetComp<Button>("Bg/BtnWebsite");  // 웹사이트 열기 버튼

        btnClose.onClick.AddListener(delegate
        {
            McAppController.instance.SEManager.PlaySE("cancel", false);
            dismiss();
        });

        btnWebsite.onClick.AddListener(delegate
        {
            Application.OpenURL(McAppController.instance.Configuration.WebUrl);
        });

        // Set here, before Start attaches the slider listener.
        sliderQuality.value = (float)_currentQuality;
        base.Awake();
    }

    public override void Start()
    {
        base.Start();
        btnHelp.onClick.AddListener(delegate
        {
            McAppController.instance.SEManager.PlaySE("button_click", false);
            TutorialMgr.instance.CreateHUD(McDef.TutorialId.total);
        });

        btnCredits.onClick.AddListener(delegate
        {
            McAppController.instance.SEManager.PlaySE("button_click", false);
        });

        // Each toggle callback plays the click and writes the new state to the matching manager or
        // flag.
        btnMusic.setListener(delegate (bool ison)
        {
            McAppController.instance.SEManager.PlaySE("button_click", false);
            McAppController.instance.BGMManager.IsEnabled = ison;
        });

        btnFx.setListener(delegate (bool ison)
        {
            // Unlike the other toggles, the state is written before the click plays, so the click
            // runs under the new sound-effect setting.
            McAppController.instance.SEManager.IsEnabled = ison;
            McAppController.instance.SEManager.PlaySE("button_click", false);
        });

        btnNofitication.setListener(delegate (bool ison)
        {
            McAppController.instance.SEManager.PlaySE("button_click", false);
            McAppController.instance.IsNotifcationOn = ison;
        });

        btnFacebook.onClick.AddListener(delegate
        {
        });

        btnFacebook.gameObject.SetActive(false);

        btnAR.setListener(delegate (bool ison)
        {
            McAppController.instance.SEManager.PlaySE("button_click", false);
            McAppController.instance.IsVROn = ison;
        });

        sliderQuality.onValueChanged.AddListener((f) =>
        {
            // The cast truncates, e.g. 1.7 becomes 1.
            _currentQuality = (int)f;
        });

        btnLang.onClick.AddListener(() =>
        {
            McAppController.instance.SEManager.PlaySE("button_click", false);
            // Switches to the next language, then reloads every label; font changes come
            // separately through OnLangChanged.
            LanguageMgr.LanguageType type = LanguageMgr.Instance.GetNextLang();
            LanguageMgr.Instance.setLanguage(type);
            updateText();
        });

        updateText();
    }

    /// <summary>
    /// Rereads all labels from LanguageMgr and each toggle's current state from the managers. The
    /// AR toggle is enabled only when the device reports a gyroscope.
    /// </summary>
    private void updateText()
    {
        lblSetting.text = LanguageMgr.getText("common/setting");
        btnMusic.setText(LanguageMgr.getText("common/setting/music"), LanguageMgr.getText("common/toggle/on"), LanguageMgr.getText("common/toggle/off"), McAppController.instance.BGMManager.IsEnabled);
        btnFx.setText(LanguageMgr.getText("common/setting/fx"), LanguageMgr.getText("common/toggle/on"), LanguageMgr.getText("common/toggle/off"), McAppController.instance.SEManager.IsEnabled);
        btnNofitication.setText(LanguageMgr.getText("common/setting/notifi"), LanguageMgr.getText("common/toggle/on"), LanguageMgr.getText("common/toggle/off"), McAppController.instance.IsNotifcationOn);
        btnAR.setText(LanguageMgr.getText("common/setting/vr"), LanguageMgr.getText("common/toggle/on"), LanguageMgr.getText("common/toggle/off"), McAppController.instance.IsVROn);
        btnAR.Enable = SystemInfo.supportsGyroscope;
        txtLangTitle.text = LanguageMgr.getText("common/setting/language").ToUpper();
        txtLang.text = LanguageMgr.getText("common/setting/lang").ToUpper();
        Text textHelp = ShortCut.GetComp<Text>(btnHelp.transform, "Text");
        textHelp.text = LanguageMgr.getText("common/setting/help");
        Text textCredits = ShortCut.GetComp<Text>(btnCredits.transform, "Text");
        textCredits.text = LanguageMgr.getText("common/setting/credit");
        Text textWebsite = ShortCut.GetComp<Text>(btnWebsite.transform, "Text");
        textWebsite.text = LanguageMgr.getText("common/setting/website").ToUpper();

        // These labels are found by path on every call instead of being cached.
        Text txtQuality = GetComp<Text>("Bg/Toggles/Quality/Label/Text");
        Text txtLow = GetComp<Text>("Bg/Toggles/Quality/Slider/txtLow");
        Text txtHigh = GetComp<Text>("Bg/Toggles/Quality/Slider/txtHigh");
        txtQuality.text = LanguageMgr.getText("common/setting/gq");
        txtLow.text = LanguageMgr.getText("common/setting/low");
        txtHigh.text = LanguageMgr.getText("common/setting/high");

        Text txtShare = GetComp<Text>("Bg/BtnFacebook/Text");
        txtShare.text = LanguageMgr.getText("common/share");

    }

    /// <summary>
    /// Only swaps the font; the button handler that changes the language refreshes the text.
    /// </summary>
    private void OnLangChanged(LanguageMgr.LanguageType type)
    {
        ChangeFontByLang();
    }

    private void Update()
    {

    }

    public override void show()
    {
        base.gameObject.SetActive(true);
        this.canvasGroup.alpha = 0f;
        this.canvasGroup.DOFade(1f, 0.3f).SetEase(Ease.Linear)
            .OnComplete(delegate
            {
                this.showCallBack();
            });
    }

    public override void dismiss()
    {
        // The chosen quality is applied before the fade, as soon as the popup begins to close.
        QualityMgr.Instance.QualityLv = (McDef.QualityLv)_currentQuality;

        this.canvasGroup.DOFade(0f, 0.3f).SetEase(Ease.InBack)
            .OnComplete(delegate
            {
                FacebookMgr.Instance.OnLoginFacebook -= OnLoginFacebook;
                FacebookMgr.Instance.OnGetFacebookInfo -= OnGetFacebookInfo;
                this.hideCallBack();
            });
    }

    private void OnLoginFacebook(bool success)
    {
        // A failed login is ignored; success requests the profile info.
        if (success)
        {
            FacebookMgr.Instance.GetFacebookInfo();
        }
    }

    private void OnGetFacebookInfo(IGraphResult result)
    {
    }

    private void ShareCallback(IShareResult result)
    {
        // A confirmation alert appears unless the share was cancelled.
        if (!result.Cancelled)
        {
            HUDController.createHUD(string.Empty, LanguageMgr.getText("common/alert/120"), HUD.HUDType.kConfirm).push(true);
        }
    }

    /// <summary>
    /// Removes all three subscriptions made in Awake.
    /// </summary>
    private void OnDestroy()
    {
        FacebookMgr.Instance.OnLoginFacebook -= OnLoginFacebook;
        FacebookMgr.Instance.OnGetFacebookInfo -= OnGetFacebookInfo;
        LanguageMgr.Instance.OnLangChanged -= OnLangChanged;
    }
}
