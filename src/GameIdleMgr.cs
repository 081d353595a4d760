/*
 * Shows a hint prefab once the registered scene has gone two seconds without calling ResetTime. A
 * scene registers itself, Update counts time while a handler exists, and once CD is reached the
 * tip prefab and its position are chosen by the handler's concrete class. ResetTime from that same
 * scene restarts the count and removes the tip, while UnregisterIdleHandler drops both handler and
 * tip.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameIdleMgr : MonoBehaviour {
    const float CD = 2f;
    static GameIdleMgr _instance;

    FENSALIXScene handle;
    float timer;
    GameObject tipsObj;
    
    public static GameIdleMgr instance { get { return _instance; } }

    void Awake()
    {
        _instance = this;
    }

    public void RegisterIdleHandler(FENSALIXScene s)
    {
        handle = s;
        timer = 0;
    }
    public void UnregisterIdleHandler()
    {
        handle = null;
        
        if(tipsObj != null)
        {
            Destroy(tipsObj);
            tipsObj = null;
        }
    }

    public void ResetTime(FENSALIXScene s)
    {
        if(handle == s)
        {
            timer = 0;
            if (tipsObj != null)
            {
                Destroy(tipsObj);
                tipsObj = null;
            }
        }
    }

    void ShowIdleTips()
    {
        // Update calls this every frame past CD, so the tipsObj check keeps it to one tip until
        // that tip is destroyed.
        if (handle == null || tipsObj != null) return;

        if(handle is FeedMilkLayer)
        {
            CreateTipObj("Prefab/GameIdle/MilkIdleTips",new Vector3(0,-123, 0));
        }else if(handle is EggCutScene)
        {
            CreateTipObj("Prefab/GameIdle/MilkIdleTips", new Vector3(0, -277.4f, 0));
        }
        else if (handle is BathLayer)
        {
            var layer = (BathLayer)handle;
            // Projects the pet's camera target to the screen and converts it to a point local to
            // the layer's rect, so the tip sits over the pet; the out argument overwrites res.
            Vector2 point = Camera.main.WorldToScreenPoint(layer.donku.CameraTargetLocator.transform.position);
            Vector2 res = new Vector3(0, -155);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(handle.rectTransform, point, McUtils.FindUiCamera(), out res);
            CreateTipObj("Prefab/GameIdle/BathIdleTips", res);
        }
    }

    void CreateTipObj(string path, Vector3 pos)
    {
        tipsObj = Instantiate(Resources.Load<GameObject>(path));
        // SetParent keeps the world pose here, so scale and rotation are set back to one and
        // identity afterwards.
        tipsObj.transform.SetParent(handle.transform);
        tipsObj.GetComponent<RectTransform>().anchoredPosition3D = pos;
        tipsObj.transform.localScale = Vector3.one;
        tipsObj.transform.localRotation = Quaternion.identity;
    }

    void Update () {
        if (handle != null)
        {
            timer += Time.deltaTime;
            if(timer >= CD)
            {
                ShowIdleTips();
            }
        }
	}
}
