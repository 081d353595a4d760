/*
 * A test panel for Facebook login, profile fetch and sharing. Awake subscribes to FacebookMgr
 * events and OnDestroy removes the same handlers. The connect button starts login, a successful
 * login requests profile info, and that info's raw result is written to txtDebug. The share button
 * passes a fixed link, title and image to ShareToFacebook and writes the share's raw result to the
 * same text. show and dismiss chain a vertical scale and a fade before calling the base callbacks.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FacebookTestHUD : HUD
{
    private RectTransform contentTrans;
    private CanvasGroup container;
    private Button btnClose;

    private Text txtFbid;
    private Image imgFbIcon;
    private Button btnShare;
    private Button btnConnect;
    private Text txtDebug;

    private void Awake()
    {
        FacebookMgr.Instance.OnLoginFacebook += OnLoginFacebook;
        FacebookMgr.Instance.OnGetFacebookInfo += OnGetFacebookInfo;

        contentTrans = this.GetComp<RectTransform>("Bg");
        container = this.GetComp<CanvasGroup>("Bg/Container");
        btnClose = this.GetComp<Button>("Bg/Container/BtnClose");
        btnClose.onClick.AddListener(() =>
        {
            dismiss();
        });

        txtFbid = this.GetComp<Text>("Bg/Container/Content/txtFBID");
        imgFbIcon = this.GetComp<Image>("Bg/Container/Content/imgFbIcon");
        btnShare = this.GetComp<Button>("Bg/Container/Content/BtnShare");
        btnConnect = this.GetComp<Button>("Bg/Container/Content/BtnConnect");
        txtDebug = this.GetComp<Text>("Bg/Container/Content/txtLog");
    }

    public override void Start()
    {
        base.Start();

        btnConnect.onClick.AddListener(() =>
        {
            FacebookMgr.Instance.LoginFacebook();           
        });

        btnShare.onClick.AddListener(() =>
        {            
            FacebookMgr.Instance.ShareToFacebook("http://www.google.com", "Donku", "Share Test", "https://storage.example/app/app_icon.png", ShareCallback);
        });
    }

    private void ShareCallback(Facebook.Unity.IShareResult result)
    {
        txtDebug.text = result.RawResult;
    }
    

    private void OnLoginFacebook(bool success)
    {
        // A failed login stops here, so no info request is made and txtDebug keeps its previous
        // text.
        if (!success) return;
        FacebookMgr.Instance.GetFacebookInfo();
    }

    private void OnGetFacebookInfo(Facebook.Unity.IGraphResult result)
    {
        txtDebug.text = result.RawResult;
    }

    private void Update()
    {

    }

    private void OnDestroy()
    {
        FacebookMgr.Instance.OnLoginFacebook -= OnLoginFacebook;
        FacebookMgr.Instance.OnGetFacebookInfo -= OnGetFacebookInfo;
    }

    public override void show()
    {
        gameObject.SetActive(true);
        // Y scale 0 collapses the panel and alpha 0 hides its content before the animation runs.
        contentTrans.localScale = new Vector3(1, 0, 1);
        container.alpha = 0f;
        // Showing takes about 0.8 seconds (0.2 delay, 0.3 scale, then 0.3 fade), and only then is
        // showCallBack reached.
        contentTrans.DOScaleY(1, 0.3f).SetDelay(0.2f).SetEase(Ease.InExpo).OnComplete(() =>
        {
            container.DOFade(1f, 0.3f).SetEase(Ease.InSine).OnComplete(() =>
            {
                showCallBack();
            });
        });
    }

    public override void dismiss()
    {
        // Dismissing runs the show steps in reverse, fade first and scale second, so hideCallBack
        // comes about 0.8 seconds after the call.
        container.DOFade(0f, 0.3f).SetEase(Ease.InSine).OnComplete(() =>
        {
            contentTrans.DOScaleY(0, 0.3f).SetDelay(0.2f).SetEase(Ease.OutExpo).OnComplete(() =>
            {
                hideCallBack();
            });
        });
    }
}
