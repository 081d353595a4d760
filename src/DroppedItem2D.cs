/*
 * Shows a UI icon that follows an invisible world-space reference object. Show creates that object
 * at worldPos and tweens it along an arc for one second. While the state is DROPPING or STAYING,
 * Update projects the object's position into the parent rectangle every frame so the icon tracks
 * it. Clicking the icon calls ToInventory, which destroys the reference object, shows a "+count"
 * label and moves the icon to targetPos before asking mgr to remove it. The camera overload of
 * SetData has to run before Show, because the follow step needs _uiCam.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;

public class DroppedItem2D : DroppedItem {

    private float camDis;

    private Camera _uiCam;
    private Camera _worldCam;

    private DroppedItemCount _count;

    private GameObject _refObj;

    private Button _btnIcon;

    private RectTransform _rectTrans;
    public RectTransform rectTransform
    {
        get
        {
            if (_rectTrans == null)
            {
                _rectTrans = GetComponent<RectTransform>();
            }
            return _rectTrans;
        }
    }

    /// <summary>
    /// The Start listener is added only once per component lifetime, so reusing the item after
    /// Reset does not stack click handlers.
    /// </summary>
    void Awake()
    {
        Debug.Log("Test DroppedItem2D awake");

        _btnIcon = ShortCut.GetComp<Button>(transform, "icon");
        _rectTrans = GetComponent<RectTransform>();
    }

    // Use this for initialization
    void Start () {
        Debug.Log("Test DroppedItem2D Start");

        _btnIcon.onClick.AddListener(delegate() {
            ToInventory();
        });
    }

    void Update () {
        // In GETTING and HIDE nothing follows, so the inventory tween can move the icon freely.
        if (state == DropItemMgr.DroppedItemState.DROPPING)
        {
            if (_refObj != null)
            {
                UiFollowRefObj();
            }  
        }
        else if (state == DropItemMgr.DroppedItemState.STAYING)
        {
            if (_refObj != null)
            {
                UiFollowRefObj();
            }          
        }
    }

    /// <summary>
    /// The base data is assigned first, because UpdateView reads it to choose the icon sprite.
    /// </summary>
    public void SetData(DropItemData d, Camera uiCam, Camera worldCam, IDropItemMgr ui, OnDroppedItemEnd callback) {
        SetData(d, callback);
        _uiCam = uiCam;
        _worldCam = worldCam;
        _displayUI = ui;
        UpdateView();
    }

    public override void SetData(DropItemData d, OnDroppedItemEnd callback) {
        // This explicit cast throws if d is some other non-null DropItemData type, so mismatched
        // data fails here instead of making GetData return null later.
        data = (DropItemData2D)d;
        EndCallback = callback;
    }
         
    public override void Reset() {
        gameObject.SetActive(false);
        data = null;
        _refObj = null;
        _uiCam = null;
        _worldCam = null;
        EndCallback = null;
        // HIDE is the only state in which Show proceeds, and ToInventory ignores clicks in this
        // state.
        state = DropItemMgr.DroppedItemState.HIDE;
        KillAllTween();
    }

    /// <summary>
    /// The label is loaded lazily from Resources on the first pickup and reused afterwards. It is
    /// parented beside the icon so that copying anchoredPosition3D puts it in the same spot. For
    /// example, a count of 5 shows "+5".
    /// </summary>
    void ShowCount()
    {
        if (_count != null)
        {
            _count.recttransform.anchoredPosition3D = _rectTrans.anchoredPosition3D;
            _count.Show("+"+ GetData<DropItemData2D>().count);
        }
        else
        {
            GameObject countGO = Resources.Load<GameObject>("Prefab/DroppedItemCount");
            GameObject retGo = GameObject.Instantiate(countGO);

            _count = retGo.GetComponent<DroppedItemCount>();
            _count.transform.SetParent(transform.parent);
            _count.transform.localScale = Vector3.one;

            _count.recttransform.anchoredPosition3D = _rectTrans.anchoredPosition3D;
            _count.Show("+" + GetData<DropItemData2D>().count);
        }        
    }

    public override void Show(Vector3 relateAnimPos, Vector3 worldPos) {
        if (state != DropItemMgr.DroppedItemState.HIDE)
        {
            return;
        }
        this.gameObject.SetActive(true);
        AddReferencePoint(worldPos);
        state = DropItemMgr.DroppedItemState.DROPPING;
        Vector3 startPos = worldPos;
        // The end offset is relateAnimPos plus a random x and z in [-1,1] and a random y in [0,2].
        // For example, (0,1,0) plus randoms (0.5,1.5,-0.2) gives (0.5,2.5,-0.2).
        float betweenX = relateAnimPos.x + UnityEngine.Random.Range(-1.0f, 1.0f);
        float betweenY = relateAnimPos.y + UnityEngine.Random.Range(-0.0f, 2.0f);
        float betweenZ = relateAnimPos.z + UnityEngine.Random.Range(-1.0f, 1.0f);

        // val runs from 0 to 1 over one second. x and z move linearly, while y is scaled by
        // tweenCurve(val). For example, if the curve gives 1 at val 0.5, the object is then
        // betweenY above start.
        dropTween = DOTween.To(delegate(float val) {
            float y = tweenCurve.Evaluate(val);
            _refObj.transform.position = new Vector3(startPos.x + betweenX * val, startPos.y + betweenY * y, startPos.z + betweenZ * val);
        }, 0, 1, 1f).OnComplete(() =>
        {
            state = DropItemMgr.DroppedItemState.STAYING;
            dropTween = null;
        });
    }

    public override void ToInventory() {

        if (state == DropItemMgr.DroppedItemState.HIDE || (state == DropItemMgr.DroppedItemState.GETTING)) {
            return;
        }

        if (dropTween != null)
        {
            // Kill(false) skips OnComplete, so the STAYING assignment there cannot overwrite
            // GETTING.
            dropTween.Kill(false);
            dropTween = null;
        }

        state = DropItemMgr.DroppedItemState.GETTING;
        RemoveReferencePoint();
        ShowCount();
        // Only the x and y of targetPos are used, as the icon's local position with z at 0.
        // Completion hands the item back through mgr.KillDropItem.
        inveTween = _rectTrans.DOLocalMove(new Vector3(GetData<DropItemData2D>().targetPos.x, GetData<DropItemData2D>().targetPos.y, 0f), 0.5f).SetEase(Ease.InSine).OnComplete(()=>{
            inveTween = null;
            if (mgr != null)
            {
                mgr.KillDropItem(this);
            }                        
        });

        McAppController.instance.SEManager.PlaySE("pick", true);
    }

    void AddReferencePoint(Vector3 p) {
        _refObj = new GameObject(this.name + "refPos");
        _refObj.transform.position = p;
    }

    void RemoveReferencePoint() {
        GameObject.Destroy(_refObj);
    }

    void RefObjFollowUi() {
        Vector3 vpPos = _uiCam.WorldToScreenPoint(_rectTrans.position);
        _refObj.transform.position = _worldCam.ScreenToWorldPoint(new Vector3(vpPos.x, vpPos.y, (camDis * 2)/3));
    }

    /// <summary>
    /// The reference object is projected to screen space with Camera.main and then converted into
    /// the parent rectangle's local space with _uiCam.
    /// </summary>
    void UiFollowRefObj() {
        Vector2 localpoint;
        Vector2 p = Camera.main.WorldToScreenPoint(_refObj.transform.position);
        RectTransformUtility.ScreenPointToLocalPointInRectangle(transform.parent.GetComponent<RectTransform>(), p, _uiCam, out localpoint);
        _rectTrans.anchoredPosition = localpoint;
    }

    void UpdateView()
    {
        // Awake may not have run yet, for example when SetData is called on an object that has
        // never been active, so the button is fetched here if needed.
        if (_btnIcon == null)
        {
            _btnIcon = ShortCut.GetComp<Button>(transform, "icon");
        }

        _btnIcon.image.sprite = CCSpriteController.Instance.getSpriteByName(McUtils.GetItemSpriteName(GetData<DropItemData2D>().itemId));
    }    
}
