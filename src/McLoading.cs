/*
 * Drives a loading screen. show sets the localized loading text and the title logo, and Update
 * pulses the logo's alpha. SpwanTips instantiates the prefab "Tips" plus id from the
 * "tutorial_loading" bundle, and a negative id hides the tips area instead.
 */
using UnityEngine;
using UnityEngine.UI;
public class McLoading : HUD {
    private Text txt;
    private RectTransform tipsArea;
    private RectTransform tipsObj;

    private Image logo;

    private int temp = -1;
    private float alpha = 1;

    public override void Awake()
    {
        base.Awake();
        txt = GetComp<Text>("Text");
        tipsArea = GetComp<RectTransform>("TipsArea");
        logo = GetComp<Image>("Logo");
    }

    public override void Start()
    {
        base.Start();
    }

    public void SpwanTips(int id)
    {
        if (id < 0)
        {
            tipsArea.gameObject.SetActive(false);
            return;
        }
        tipsArea.gameObject.SetActive(true);
        tipsObj = GameObject.Instantiate(AAssetBundleController.Instance.GetBundleAsset<GameObject>("tutorial_loading", "Tips" + id)).GetComponent<RectTransform>();
        // For id 8 the tip is parented to the view itself rather than the tips area. It is
        // stretched to fill the view, drawn first among its siblings, and given the localized
        // logo, and the area's background image is disabled.
        tipsObj.SetParent(id == 8 ? transform : tipsArea);
        tipsArea.GetComponent<Image>().enabled = true;
        tipsObj.transform.localScale = Vector3.one;
        tipsObj.anchoredPosition3D = Vector3.zero;
        tipsObj.transform.localRotation = Quaternion.identity;
        if (id == 8) {
            tipsArea.GetComponent<Image>().enabled = false;
            tipsObj.transform.SetAsFirstSibling();
            tipsObj.anchorMin = new Vector2(0, 0);
            tipsObj.anchorMax = new Vector2(1, 1);
            tipsObj.sizeDelta = new Vector2(0, 0);
            ShortCut.GetComp<Image>(tipsObj.transform, "Logo").sprite = CCSpriteController.Instance.getSpriteByName_Lang("ui_title_logo");
        }
    }

    public override bool PlayPopupSfx()
    {
        return false;
    }

    void Update()
    {
        logo.color = new Color(1, 1, 1, alpha);
        // temp is the direction, +1 or -1. Alpha changes by one unit per second, so a sweep from 1
        // to 0.3 takes about 0.7 seconds. On overshoot the direction flips and alpha is clamped;
        // for example, 0.29 becomes 0.3 rising.
        alpha += Time.deltaTime * temp;
        if (alpha < 0.3f || alpha > 1)
        {
            temp = -temp;
            alpha = Mathf.Clamp(alpha, 0.3f, 1);
        }
    }

    public override void show()
    {
        base.show();
        txt.text = LanguageMgr.getText("common/loading");
        logo.sprite = CCSpriteController.Instance.getSpriteByName_Lang("ui_title_logo");
    }
}
