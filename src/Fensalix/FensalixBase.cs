/*
 * Down records the press time, and Update turns a press held long enough into one long press that
 * also cancels that touch's click. Each click is checked against the time of the previous one to
 * choose between double click and click. Only kinds registered through addTouchEvent reach the
 * delegates.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A UI piece that reports the touch events registered with addTouchEvent to its Fensalix*Delegate
/// methods: a click, a press held LONG_PRESS_TIME (no click follows it), and a second click within
/// DOUBLE_CLICK_TIME (instead of a click). A Dragable piece follows the finger.
/// </summary>
public class FensalixBase : FENSALIXBaseObject, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IDragHandler
{
    private const float LONG_PRESS_TIME = 0.5f;
    private const float DOUBLE_CLICK_TIME = 0.3f;

    private readonly HashSet<FensalixTouchDef.FensalixTouchEvent> touchEvents =
        new HashSet<FensalixTouchDef.FensalixTouchEvent>();
    private bool dragable = true;
    private bool pressing;
    private bool longPressed;
    private float pressTime;
    /// <summary>
    /// A first click never counts as the second half of a double click.
    /// </summary>
    private float lastClickTime = float.MinValue;

    public bool Dragable
    {
        set { dragable = value; }
    }

    public void addTouchEvent(FensalixTouchHandler handler)
    {
        // Only the event kind is kept, so adding a kind twice has no further effect.
        touchEvents.Add(handler.TouchEvent);
    }

    public virtual void Awake()
    {
    }

    public virtual void Start()
    {
    }

    public virtual void Update()
    {
        if (pressing && !longPressed && Time.time - pressTime >= LONG_PRESS_TIME
            && touchEvents.Contains(FensalixTouchDef.FensalixTouchEvent.kTouchLongPress))
        {
            longPressed = true;
            FensalixOnLongPressDelegate(this);
        }
    }

    public virtual void FensalixOnLongPressDelegate(FensalixBase b)
    {
    }

    public virtual void FensalixOnClickDelegate(FensalixBase b)
    {
    }

    public virtual void FensalixOnDoubleClickDelegate(FensalixBase b)
    {
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        pressing = true;
        // Cleared here so a long press from an earlier touch does not drop this touch's click.
        longPressed = false;
        pressTime = Time.time;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // longPressed stays set until the next down, so the click that follows a long press is
        // still skipped.
        pressing = false;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (longPressed)
        {
            return;
        }
        if (Time.time - lastClickTime <= DOUBLE_CLICK_TIME
            && touchEvents.Contains(FensalixTouchDef.FensalixTouchEvent.kTouchDoubleClick))
        {
            // A third quick click starts a new pair: clicks at 1.0, 1.2 and 1.4 give click, double
            // click, click.
            lastClickTime = float.MinValue;
            FensalixOnDoubleClickDelegate(this);
            return;
        }
        // Stored even when kTouchClick is not registered, so double clicks are still found.
        lastClickTime = Time.time;
        if (touchEvents.Contains(FensalixTouchDef.FensalixTouchEvent.kTouchClick))
        {
            FensalixOnClickDelegate(this);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector2 local;
        // A screen point that misses the parent's plane leaves the piece where it is.
        if (dragable && RectTransformUtility.ScreenPointToLocalPointInRectangle(
                (RectTransform)transform.parent, eventData.position, GetComponentInParent<Canvas>().worldCamera, out local))
        {
            // The pivot, not the grabbed point, follows the finger.
            transform.localPosition = local;
        }
    }
}
