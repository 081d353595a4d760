/*
 * Shows a pet status bubble: three nested bubble images leading to a clickable icon that fade in
 * one after another. setStatus picks the icon sprite and status, show animates them in, and hide
 * clears the sprite and status and deactivates the object. lastShow makes show act as a toggle: a
 * second show without a hide in between hides the bubble.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DonkuStatusView : FensalixUIBaseObject
{
    /// <summary>
    /// total marks no status. It is the initial value and the value hide restores.
    /// </summary>
    public enum Status
    {
        sick = 0,
        hungry,
        borning,
        sleepy,
        mission,
        total
    }

    public delegate void OnClickIcon(Status status);

    private Status currentStatus = Status.total;

    private Image imgBubblexs;
    private Image imgBubbles;
    private Image imgBubbleMain;
    private Image imgBubbleIcon;
    private Button btnIcon;
    private OnClickIcon clickIconCallback;
    private Sprite sprs;
    private bool lastShow;

    private void Awake()
    {
        this.imgBubblexs = this.GetComp<Image>("Image");
        this.imgBubbles = this.GetComp<Image>("Image/Image");
        this.imgBubbleMain = this.GetComp<Image>("Image/Image/Image");
        this.imgBubbleIcon = this.GetComp<Image>("Image/Image/Image/Image");
        this.btnIcon = this.GetComp<Button>("Image/Image/Image/Image");
        // The button is on the same object as the icon image. It reports whatever status is
        // current when clicked; if no callback is set, the click does nothing.
        this.btnIcon.onClick.AddListener(() =>
        {
            if (this.clickIconCallback != null)
            {
                this.clickIconCallback(this.currentStatus);
            }
        });
    }

    public void SetOnClick(OnClickIcon callback)
    {
        this.clickIconCallback = callback;
    }

    /// <summary>
    /// Checks run in the order sick, hungry, borning, so sick wins when several are true. If none
    /// of these three is true, the sprite and status keep their earlier values; after a hide those
    /// are null and total, so show will hide again. Each matching call makes a new copy of the
    /// loaded sprite.
    /// </summary>
    public void setStatus(bool isSick, bool ishungry, bool isborning, bool isSleepy, bool isMission)
    {
        if (isSick)
        {
            this.sprs = GameObject.Instantiate<Sprite>(Resources.Load<Sprite>("UI/UI03_home/ui_home_status_sick"));
            this.currentStatus = Status.sick;
        }
        else if (ishungry)
        {
            this.sprs = GameObject.Instantiate<Sprite>(Resources.Load<Sprite>("UI/UI03_home/ui_home_status_hungry"));
            this.currentStatus = Status.hungry;
        }
        else if (isborning)
        {
            this.sprs = GameObject.Instantiate<Sprite>(Resources.Load<Sprite>("UI/UI03_home/ui_home_status_boring"));
            this.currentStatus = Status.borning;
        }

    }


    // Use this for initialization
    void Start()
    {
    }

    public void show()
    {
        // Without a sprite from setStatus, show behaves like hide.
        if(this.sprs != null)
        {
            this.gameObject.SetActive(true);
            // All four images start fully transparent and fade in over 0.3 s at delays of 0.3,
            // 0.6, 0.9 and 1.0 s, from the outer image down to the icon.
            this.imgBubblexs.color = new Color(1, 1, 1, 0);
            this.imgBubbles.color = new Color(1, 1, 1, 0);
            this.imgBubbleMain.color = new Color(1, 1, 1, 0);
            this.imgBubbleIcon.color = new Color(1, 1, 1, 0);
            this.imgBubblexs.DOFade(1, 0.3f).SetDelay(0.3f);
            this.imgBubbles.DOFade(1, 0.3f).SetDelay(0.6f);
            this.imgBubbleMain.DOFade(1, 0.3f).SetDelay(0.9f);
            this.imgBubbleIcon.DOFade(1, 0.3f).SetDelay(1);
            this.swapImage();
        }
        else
        {
            this.hide();
        }
    }
    private void swapImage()
    {
        // Trace: setStatus(true, ...) then show sets lastShow and the icon. A second show restarts
        // the fades, reaches this line with lastShow true, and hides, which clears the sprite.
        if (this.lastShow)
        {
            Debug.Log("swapImage hide");
            this.hide();
            return;
        }
        this.lastShow = true;
        this.imgBubbleIcon.sprite = this.sprs;
        // Resizes the icon to its sprite's own pixel size.
        this.imgBubbleIcon.SetNativeSize();
    }

    public void hide()
    {
        this.lastShow = false;
        this.sprs = null;
        this.currentStatus = Status.total;
        // Pending fades are killed so a hidden bubble stops animating and the next show starts
        // cleanly from transparent.
        this.imgBubblexs.DOKill();
        this.imgBubbles.DOKill();
        this.imgBubbleMain.DOKill();
        this.imgBubbleIcon.DOKill();
        this.gameObject.SetActive(false);
    }

    public bool isShowing
    {
        get
        {
            // activeInHierarchy is also false when a parent is inactive, even if this object is
            // active.
            return this.gameObject.activeInHierarchy;
        }
    }
}
