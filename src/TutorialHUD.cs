/*
 * Shows a paged tutorial popup. Callers fill the page list with SetTutorialId or AddTutorialId
 * before Start. Init then widens the scroll container to one page width per entry. Each navigation
 * creates the current page's prefab from the asset bundle the first time it is shown, places it at
 * its page offset, and tweens the container so that page is in view. isScrolling blocks paging
 * during the 0.3 s slide. show and dismiss animate a vertical scale and a fade in opposite order.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.Events;

public class TutorialHUD : HUD 
{
    [SerializeField]
    string[] prefab = new string[11];
    [SerializeField]
    string[] titleKey = new string[11];

    CanvasGroup container;
    RectTransform contentTrans;
    Button btnClose;
    Button btnNext;
    Button btnPre;

    RectTransform containnerScroll;
    Text txtTitle;

    List<McDef.TutorialId> content = new List<McDef.TutorialId>();
    /// <summary>
    /// Parallel to content, with one creation flag per page index.
    /// </summary>
    List<bool> isCreated = new List<bool>();

    int _contentIdx = 0;
    float contentWidth;
    bool isScrolling;
    Tweener scrollTween;

    public override void Awake()
    {
        this.txtTitle = this.GetComp<Text>("Bg/Container/txtTitle");
        this.container = this.GetComp<CanvasGroup>("Bg/Container/");
        this.contentTrans = this.GetComp<RectTransform>("Bg");
        this.btnClose = this.GetComp<Button>("Bg/Container/BtnClose");
        this.btnClose.onClick.AddListener(() => {
            McAppController.instance.SEManager.PlaySE("cancel", false);
            this.dismiss();
        });

        this.containnerScroll = this.GetComp<RectTransform>("Bg/Container/Content/ScrollView/containner");
        // Taken from the container's initial width before Init multiplies it by the page count.
        this.contentWidth = containnerScroll.sizeDelta.x;
        this.btnNext = this.GetComp<Button>("Bg/Container/BtnNextPage");
        this.btnPre = this.GetComp<Button>("Bg/Container/BtnPrePage");
        btnNext.onClick.AddListener(() => {
            OnClickBtn(btnNext);
        });
        btnPre.onClick.AddListener(() => {
            OnClickBtn(btnPre);
        });

        base.Awake();
    }

    public override void Start()
    {
        base.Start();

        Init();
    }

    private void Update()
    {
    }

    private void OnClickBtn(Button btn)
    {
        if (btn == btnNext)
        {
            // Paging is ignored at the last page or while a slide is running.
            if ( (_contentIdx + 1) < this.content.Count && !isScrolling)
            {
                this._contentIdx++;
                this.UpdateContentView();
            }
        }
        else if (btn == btnPre)
        {
            if (_contentIdx > 0 && !isScrolling)
            {
                this._contentIdx--;
                this.UpdateContentView();
            }
        }
    }

    private void RefreshBtnView()
    {
        // Next is hidden on the last page and Prev on the first.
        this.btnNext.gameObject.SetActive((_contentIdx + 1) < this.content.Count );
        this.btnPre.gameObject.SetActive(_contentIdx > 0);
    }

    public void SetTutorialId(params McDef.TutorialId[] id)
    {
        this.content.Clear();
        for (int i = 0; i < id.Length; i++)
        {
            content.Add(id[i]);
            isCreated.Add(false);
        }        
    }

    public void AddTutorialId(McDef.TutorialId id)
    {
        this.content.Add(id);
        isCreated.Add(false);
    }

    private void SetTitle(string s)
    {
        this.txtTitle.text = s;
    }

	private void Init()
    {
        if (this.content == null)
            return;

        // A 600-wide container with three pages becomes 1800 wide.
        containnerScroll.sizeDelta = new Vector2( containnerScroll.sizeDelta.x * this.content.Count, containnerScroll.sizeDelta.y);
        this.UpdateContentView();
    }

    void UpdateContentView()
    {
        this.CreateContent(_contentIdx);
        this.RefreshBtnView();
        this.ScrollToCurrent();
        this.SetTitle(LanguageMgr.getText(titleKey[(int)this.content[_contentIdx]]));
    }

    void CreateContent(int idx)
    {
        if (this.isCreated[idx])
            return;

        // Each page is instantiated only once; later visits just scroll back to it.
        GameObject obj = GameObject.Instantiate(AAssetBundleController.Instance.GetBundleAsset<GameObject>("tutorial_loading", prefab[(int)content[idx]]));
        obj.transform.SetParent(this.containnerScroll);
                
        RectTransform rectTran = obj.GetComponent<RectTransform>();
        rectTran.localScale = Vector3.one;
        // Page 2 sits at x = 1200 when the page width is 600.
        rectTran.anchoredPosition3D = new Vector3(contentWidth * idx,0,0);

        this.isCreated[idx] = true;
    }

    private void ScrollToCurrent()
    {
        this.SetTitle(LanguageMgr.getText(titleKey[_contentIdx]));
        isScrolling = true;   
        // The container moves left by one page width per index, so index 2 slides to -1200 and
        // aligns that page with the view.
        scrollTween = containnerScroll.DOAnchorPosX(-contentWidth * _contentIdx, 0.3f).OnComplete(
            () => { 
                this.isScrolling = false;
                scrollTween = null;
            }
        );
    }

    public override void show()
    {
        base.gameObject.SetActive(true);
        contentTrans.localScale = new Vector3(1, 0, 1);
        container.alpha = 0;

        // Opening scales the background up from zero after 0.2 s, then fades the content in, then
        // calls showCallBack.
        this.contentTrans.DOScaleY(1f, 0.3f).SetDelay(0.2f).SetEase(Ease.OutSine).OnComplete(
            () => {
                this.container.DOFade(1f, 0.3f).SetEase(Ease.InSine).OnComplete(() => { this.showCallBack(); });      
            }
        );        
    }
    

    public override void dismiss()
    {
        if (this.scrollTween != null)
        {
            // Stops a running page slide without jumping to its end.
            scrollTween.Kill(false);
            scrollTween = null;
        }

        // Closing reverses show: the content fades out, then the background scales to zero, then
        // hideCallBack runs.
        this.container.DOFade(0f, 0.3f).SetEase(Ease.InSine).OnComplete(
            () => {
                this.contentTrans.DOScaleY(0f, 0.3f).SetDelay(0.2f).SetEase(Ease.OutSine).OnComplete(() => { this.hideCallBack(); });
            }
        );
    }

    

}
