/*
 * Base class for pop-up panels. Awake sets up the required canvas components: a camera-space
 * canvas on the UI camera, scaled to screen height against the design resolution, on sorting layer
 * Front. It also plays a popup sound unless PlayPopupSfx is overridden to false. Start records
 * each Text's original font style and then applies language fonts. The default show and dismiss
 * call showCallBack and hideCallBack at once; subclasses animate first and call them on
 * completion, and those callbacks notify the receiver.
 */
using System.Collections.Generic;
using static DonkuUIDef;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
[RequireComponent(typeof(Canvas))]
[RequireComponent(typeof(CanvasScaler))]
[RequireComponent(typeof(GraphicRaycaster))]
[RequireComponent(typeof(CanvasGroup))]
public abstract class HUD : FensalixUIBaseObject
{
    public enum HUDType
    {
        none = 0,
        kConfirm = 1,
        kTrueFalse = 2,
        kTrueFalseClose = 3,
        k4Button = 4,
        kCustom = 5,
        kTotalHUDType = kCustom + 1
    }

    public enum HUDButtonType
    {
        kBtnFalse = 0,
        kBtnTrue = 1,
        kBtnConfirm = 2,
        kBtnClose = 3
    }

    private HUDType type;
    private IHUDEventReceiver receiver;
    protected Canvas canvas;
    protected CanvasScaler canScaler;
    protected CanvasGroup canvasGroup;
    private Image blocking;
    private Text[] allText;
    private LanguageMgr.LanguageFontStyle[] allOriginalFontStyle;
    public OnHUDButtonDidClick OnAlertButtonDidClickEvent;
    ShowingState showState = ShowingState.hidden;

    public virtual void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        blocking = GetComponent<Image>();
        canvas = GetComponent<Canvas>();
        canScaler = GetComponent<CanvasScaler>();

        canvas.renderMode = RenderMode.ScreenSpaceCamera;
        canvas.worldCamera = FindUiCamera();
        canvas.planeDistance = 1;
        canScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        // A match of 1.0 takes the scale factor from height alone, ignoring width.
        canScaler.matchWidthOrHeight = 1.0f;

        canScaler.referenceResolution = McAppController.instance.DesignResolutionSize;
        canvas.sortingLayerName = "Front";
        canvas.sortingOrder = 10;

        if (PlayPopupSfx())
        {
            McAppController.instance.SEManager.PlaySE("popup");
        }
    }

    // Use this for initialization
    public virtual void Start()
    {
        // Inactive children are included, so hidden texts are also restyled before they are shown.
        allText = transform.GetComponentsInChildren<Text>(true);
        allOriginalFontStyle = new LanguageMgr.LanguageFontStyle[allText.Length];
        for (int i = 0; i < allText.Length; ++i)
        {
            if (allText[i].font != null)
            {
                // Texts using the font named Beautiful Heartbeat get the Cute style; every other
                // font, or none, maps to Normal.
                allOriginalFontStyle[i] =
                    (allText[i].font.fontNames[0] == "Beautiful Heartbeat")
                        ? LanguageMgr.LanguageFontStyle.Cute
                        : LanguageMgr.LanguageFontStyle.Normal;
            }
            else
            {
                allOriginalFontStyle[i] = LanguageMgr.LanguageFontStyle.Normal;
            }
        }
        ChangeFontByLang();
    }

    public void ChangeFontByLang()
    {
        var texts = transform.GetComponentsInChildren<Text>(true);
        for (int i = 0; i < texts.Length; ++i)
        {
            if (texts[i] == null)
            {
                continue;
            }

            // Index i must match the snapshot taken in Start, so this relies on the same Text
            // children in the same order and must not run before Start.
            texts[i].font = LanguageMgr.Instance.getFontByStyle(allOriginalFontStyle[i]);            
        }
    }

    public virtual bool PlayPopupSfx() { return true; }

    public void ChangeSortingOrder(int idx)
    {
        // The canvas is fetched here if Awake has not stored it yet.
        if (canvas == null)
        {
            canvas = GetComponent<Canvas>();
        }
        canvas.sortingOrder = idx;
    }

    public Canvas getCanvas
    {
        get { return canvas; }
    }

    private Camera FindUiCamera()
    {
        var uiCamObj = GameObject.FindGameObjectWithTag("UiCamera");
        if (uiCamObj != null)
        {
            var cam = uiCamObj.GetComponent<Camera>();
            if (cam != null)
            {
                return cam;
            }
        }

        // Falls back to the main camera when no object is tagged UiCamera or that object has no
        // Camera.
        return Camera.main;
    }

    public HUDType Type
    {
        get { return type; }
        set
        {
            type = value;
            // Every assignment reapplies the layout through updateHUD.
            updateHUD();
        }
    }

    public IHUDEventReceiver Receiver
    {
        get { return receiver; }
        set { receiver = value; }
    }

    public virtual void setData(Dictionary<string, object> datas)
    {
    }

    /// <summary>
    ///  HUD의 타이틀 또는 본문의 설명을 설정.
    /// </summary>
    /// <param name="title">타이틀</param>
    /// <param name="desc">본문의 설명</param>
    public virtual void setContent(string title, string desc)
    {
    }

    /// <summary>
    /// HUD 화면에 표시합니다.
    /// </summary>
    public virtual void show()
    {
        gameObject.SetActive(true);
        showCallBack();
    }

    /// <summary>
    /// HUD를 닫습니다.
    /// </summary>
    public virtual void dismiss()
    {
        hideCallBack();
    }

    /// <summary>
    /// 애니메이션 후 처리.
    /// dismiss()에서 애니메이션이 완료되면 호출.
    /// </summary>
    public void hideCallBack()
    {
        // Without a receiver nothing happens: the HUD stays active and its state is unchanged.
        // HUDController, set as receiver by createHUD, removes and destroys the HUD and shows the
        // next queued one.
        if (receiver != null)
        {
            receiver.onHUDDismiss(this);
            showState = ShowingState.hidden;
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 애니메이션 후 처리.
    /// show()에서 애니메이션이 완료되면 호출.
    /// </summary>
    public void showCallBack()
    {
        if (receiver != null)
        {
            receiver.onHUDShow(this);
            showState = ShowingState.show;
        }
    }

    /// <summary>
    /// HUD의 버튼 갯수 또는 type이 변경된 경우 적용 필요함.
    /// </summary>
    public virtual void updateHUD()
    {
    }

    /// <summary>
    /// HUD를 표시하는 queue에 넣습니다.
    /// </summary>
    /// <param name="immediate">true인 경우 바로 화면에 표시합니다.</param>
    public void push(bool immediate = false)
    {
        // With immediate false the HUD waits in the queue while another is on screen.
        HUDController.Instance.pushHUD(this, immediate);
    }
}
