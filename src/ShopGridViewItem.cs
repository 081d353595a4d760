/*
 * Shop grid cell showing an item's icon, name, cost, quantity and an info panel. The info panel
 * shows either plain text or a row of attribute icons. Start wires the info button to the
 * registered callback, loads the attribute icon sprites and starts an endless pulsing tween on the
 * info icon. ActiveInfo fades the panel in or out. OnDestroy kills the current pulse tween.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

public class ShopGridViewItem : GridViewItem
{
    Image imgItem;
    Text txtName;
    Text txtCost;
    Button btnInfo;
    CanvasGroup infoBg;
    Text txtInfo;
    bool showingInfo = false;
    public delegate void ClickedInfoButton(ShopGridViewItem item);
    ClickedInfoButton onClickInfo;
    Image imgInfoIcon;
    Tweener tweener;
    Image imgCurrency;
    Image icon_C;
    Image icon_L;
    Image icon_K;
    Image icon_S;
    Image icon_E;
    Text txtSubDesc;
    Transform tran_attri;
    Text txtQuanlity;
    /// <summary>
    /// Caches all child references before base.Awake runs.
    /// </summary>
    void Awake()
    {
        imgItem = GetComp<Image>("Icon");
        txtName = GetComp<Text>("Name");
        txtCost = GetComp<Text>("Cost");
        btnInfo = GetComp<Button>("btnInfo");
        infoBg = GetComp<CanvasGroup>("Info");
        txtInfo = GetComp<Text>("Info/Text");
        imgInfoIcon = GetComp<Image>("btnInfo/Icon");
        imgCurrency = GetComp<Image>("imgCurrency");
        icon_C = GetComp<Image>("Info/Attri/Attri/C");
        icon_L = GetComp<Image>("Info/Attri/Attri/L");
        icon_K = GetComp<Image>("Info/Attri/Attri/K");
        icon_S = GetComp<Image>("Info/Attri/Attri/S");
        icon_E = GetComp<Image>("Info/Attri/Attri/E");
        txtSubDesc = GetComp<Text>("Info/Attri/Text");
        tran_attri = GetComp<Transform>("Info/Attri");
        txtQuanlity = GetComp<Text>("Quantity");
        base.Awake();
    }

    // Use this for initialization
    void Start()
    {

        // Forwards clicks to the callback set through OnClickInfoButton; the callback is read at
        // click time, so it can be set after Start.
        btnInfo.onClick.AddListener(() =>
            {
                if (onClickInfo != null)
                {
                    onClickInfo(this);
                }
            });

        InfoIconAnimation();

        InitTextSize();
        InitImage();
    }

    void InitImage()
    {
        // Each attribute icon gets a fixed sprite by name from the shared sprite controller.
        icon_C.sprite = CCSpriteController.Instance.getSpriteByName("sp003");
        icon_L.sprite = CCSpriteController.Instance.getSpriteByName("sp004");
        icon_K.sprite = CCSpriteController.Instance.getSpriteByName("sp006");
        icon_S.sprite = CCSpriteController.Instance.getSpriteByName("sp005");
        icon_E.sprite = CCSpriteController.Instance.getSpriteByName("sp007");
    }

    void InitTextSize()
    {

    }

    /// <summary>
    /// Keeps a single callback; a later call replaces the earlier one.
    /// </summary>
    public void OnClickInfoButton(ClickedInfoButton onclick)
    {
        onClickInfo = onclick;
    }

    public void ActiveInfo(bool active)
    {
        if (active)
        {
            ShowInfoAnim();
        }
        else
        {
            HideInfoAnim();
        }
    }


    /// <summary>
    /// 显示信息动画
    /// </summary>
    void ShowInfoAnim()
    {
        // Tweens the panel's alpha from 0 to 1 over 0.1 seconds; the tween is not kept, so it is
        // not killed on destroy.
        DOTween.To(delegate(float f)
             {
                 infoBg.alpha = f;
             }, 0, 1, 0.1f);
    }
    /// <summary>
    /// 隐藏信息动画
    /// </summary>
    void HideInfoAnim()
    {
        // Same fade in reverse, from 1 to 0, starting from full alpha whatever the current value
        // is.
        DOTween.To(delegate(float f)
        {
            infoBg.alpha = f;
        }, 1, 0, 0.1f);
    }

    void InfoIconAnimation()
    {
        ScaleDown();
    }

    void ScaleUp()
    {
        // ScaleUp and ScaleDown start each other on completion, giving a 0.7 second pulse between
        // scales 0.8 and 1 that repeats until the tween is killed.
        tweener = imgInfoIcon.transform.DOScale(new Vector3(1f, 1f, 1f), 0.7f).OnComplete(()=>
        {
            ScaleDown();
        });
    }
    void ScaleDown()
    {
        // Keeps the newest tween in tweener, which is the one OnDestroy stops to end the loop.
        tweener = imgInfoIcon.transform.DOScale(new Vector3(0.8f, 0.8f, 0.8f), 0.7f).OnComplete(() =>
            {
                ScaleUp();
            });
    }

    public void SetInfo(string s)
    {
        txtInfo.text = s;
        txtInfo.gameObject.SetActive(true);
        // Plain info text replaces the attribute row.
        tran_attri.gameObject.SetActive(false);
    }

    public void setSprite(string filename)
    {
        // A missing sprite leaves the current image as it is.
        var sp = CCSpriteController.Instance.getSpriteByName(filename);
        if (sp != null)
        {
            // Assigns a new instance of the sprite rather than the shared one.
            imgItem.sprite = (Sprite)UnityEngine.Object.Instantiate(sp);
        }
    }


    public void setCLKSE(bool hasC, bool hasL, bool hasK, bool hasS, bool hasE, string subcontent)
    {
        // With no flags set, the subcontent is shown as plain info text and the attribute row is
        // hidden; with any flag set, the row is shown instead.
        if (hasC == false && hasL == false && hasK == false && hasS == false && hasE == false)
        {
            txtInfo.text = subcontent;
            txtInfo.gameObject.SetActive(true);
            tran_attri.gameObject.SetActive(false);
        }
        else
        {
            txtInfo.gameObject.SetActive(false);
            tran_attri.gameObject.SetActive(true);
        }
        
        // The icons and the sub-description are updated in both cases, so they are current when
        // the row is shown later.
        icon_C.gameObject.SetActive(hasC);
        icon_L.gameObject.SetActive(hasL);
        icon_K.gameObject.SetActive(hasK);
        icon_S.gameObject.SetActive(hasS);
        icon_E.gameObject.SetActive(hasE);
        txtSubDesc.text = subcontent;
    }
    public void setCost(McDef.ItemType type, int cost)
    {
        // Only these two item types change the currency icon; any other type keeps the previous
        // sprite and only updates the number.
        if (type == McDef.ItemType.kSpecialGems)
        {
            imgCurrency.sprite = CCSpriteController.Instance.getSpriteByName("sp009");
        }
        else if (type == McDef.ItemType.kSpecialMoney)
        {
            imgCurrency.sprite = CCSpriteController.Instance.getSpriteByName("sp002");
        }
        txtCost.text = cost.ToString();
    }

    public void setQuantity(int count)
    {
        // A negative count hides the label; zero still shows it, for example as "x 0".
        txtQuanlity.gameObject.SetActive(count >= 0);
        // The count is wrapped in a rich-text size tag, so it is drawn at size 28 and the "x" at
        // the label's own size.
        txtQuanlity.text = "x <size=28>" + count + "</size>";
    }

    public void setName(string name)
    {
        txtName.text = name;
    }

    void OnDestroy()
    {
        if (tweener != null)
            tweener.Kill();
    }
}
