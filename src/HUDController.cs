using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// alertQueue holds pop-ups waiting to show, and alerts holds those on screen. The queue is read
/// from its end, so the newest waiting pop-up shows next.
/// </summary>
public class HUDController : MonoBehaviour, IHUDEventReceiver
{
    private static HUDController self;
    // アラートのリスト
    private List<HUD> alerts = new List<HUD>();
    private List<HUD> alertQueue = new List<HUD>();
    /// <summary>
    /// Static and never reset. Each createHUD takes the next value above 10, so newer pop-ups sort
    /// above older ones.
    /// </summary>
    private static int lastOrder = 10;

    public static HUDController Instance
    {
        get
        {
            if (self == null)
            {
                // Created on first access and kept across scene loads.
                self =
                    new GameObject("HUDController", typeof (HUDController)).GetComponent
                        <HUDController>();
                DontDestroyOnLoad(self.gameObject);
            }
            return self;
        }
    }

    /// <summary>
    /// AlertViewControllerを作ります。
    /// </summary>
    /// <param name="title"></param>
    /// <param name="desc"></param>
    /// <param name="rsc"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    public static HUD createHUD(string title, string desc, string rsc,
        HUD.HUDType type, Dictionary<string, object> data = null)
    {
        // The prefab under Prefab/HUD/ must carry a HUD, or alert is null and the next line
        // throws.
        HUD alert =
            Object.Instantiate(Resources.Load("Prefab/HUD/" + rsc, typeof (HUD))) as HUD;
        alert.name = rsc;
        // setData and setContent run before Type is set, so updateHUD sees the data.
        alert.setData(data);
        alert.setContent(title, desc);
        alert.Type = type;
        // Any button event dismisses the pop-up. The handler is removed again in onHUDDismiss.
        alert.OnAlertButtonDidClickEvent += Instance.OnClickAlertButton;
        alert.Receiver = Instance;
        alert.ChangeSortingOrder(++lastOrder);
        return alert;
    }

    /// <summary>
    /// AlertViewControllerを作ります。
    /// </summary>
    /// <param name="title"></param>
    /// <param name="desc"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    public static HUD createHUD(string title, string desc,
        HUD.HUDType type = HUD.HUDType.kConfirm,
        Dictionary<string, object> data = null)
    {
        return createHUD(title, desc, "DonkuHUD", type, data);
    }

    /// <summary>
    /// AlertViewControllerを作ります。
    /// LoadingView
    /// </summary>
    /// <returns></returns>
    public static HUD createLoadingHUD()
    {
        return createHUD(string.Empty, string.Empty, "LoadingHUD",
            HUD.HUDType.kConfirm);
    }

    /// <summary>
    /// alertQueueの一番上にあるalertをalertListの一番上に移す。
    /// </summary>
    public void showHUD()
    {
        // popHUD only peeks, so the removal happens here.
        var alert = popHUD();
        if (alert)
        {
            alertQueue.Remove(alert);
            alerts.Add(alert);
            alert.show();
        }
    }

    /// <summary>
    /// HUDを登録する。
    /// </summary>
    /// <returns></returns>
    public HUD pushHUD(string rsc, bool show = false)
    {
        return
            pushHUD(createHUD(string.Empty, string.Empty, rsc, HUD.HUDType.kCustom), show);
    }

    public HUD pushHUD(HUD v, bool show = false)
    {
        alertQueue.Add(v);
        // With show false, the pop-up waits while another is on screen, until that one is
        // dismissed, because onHUDDismiss calls showHUD.
        if (show || !alerts.Exists(a => a))
        {
            showHUD();
        }
        return v;
    }

    /// <summary>
    /// 最上のHUDを戻る。
    /// </summary>
    /// <returns></returns>
    public HUD popHUD()
    {
        if (alertQueue.Count > 0)
        {
            return alertQueue[alertQueue.Count - 1];
        }
        return null;
    }

    /// <summary>
    /// 観覧中HUDの中に指定したHUDがあるかどうか探す。
    /// </summary>
    /// <returns></returns>
    public HUD findHUD<T>()
    {
        var t = typeof (T);
        foreach (var i in alerts)
        {
            // Requires an exact type match, so subclasses of T are not found. Only on-screen
            // pop-ups are searched.
            if (i.GetType().Equals(t))
            {
                return i;
            }
        }
        return null;
    }

    /// <summary>
    /// 見ているHUDがあるかどうか確認する。
    /// </summary>
    /// <returns></returns>
    public bool AnyAlert()
    {
        if (alerts.Count > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 表示したHUDまで戻るように指定する。
    /// </summary>
    /// <param name="v"></param>
    public void popToView(HUD v)
    {
    }

    public void popToView(string v)
    {
    }

    /// <summary>
    /// HUDのボタンをクリックした。
    /// </summary>
    /// <param name="hud"></param>
    /// <param name="idx"></param>
    public void OnClickAlertButton(HUD hud, int idx)
    {
        hud.dismiss();
    }

    /// <summary>
    /// 消える感覚、動作のあるホタンを指定した場合HUDデリーを呼ぶ。
    /// </summary>
    /// <param name="hud"></param>
    public void onHUDDismiss(HUD hud)
    {
        // Cleanup finishes before showHUD, so each dismissal brings up at most one queued pop-up.
        hud.OnAlertButtonDidClickEvent -= OnClickAlertButton;
        alerts.Remove(hud);
        DestroyObject(hud.gameObject);
        showHUD();
    }

    /// <summary>
    /// HUD表示する願望。
    /// </summary>
    /// <param name="hud"></param>
    public void onHUDShow(HUD hud)
    {
    }
}
