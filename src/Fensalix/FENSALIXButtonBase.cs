using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A button that reports touch down, each frame it is held, and touch up to its subclass, and a
/// click to its listeners. A disabled button ignores all of them.
/// </summary>
public class FENSALIXButtonBase : FensalixUIBaseObject, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    /// <summary>
    /// The prefab's image, or the Image on this object.
    /// </summary>
    public Image imgMain;

    private Action<FENSALIXButtonBase> onClick;
    private bool fensalixEnable = true;
    private bool pressing;

    public override void Awake()
    {
        base.Awake();
        if (imgMain == null)
        {
            imgMain = GetComponent<Image>();
        }
    }

    private void Update()
    {
        if (pressing)
        {
            onTouchHold();
        }
    }

    public virtual void onTouchDown(Vector2 pos)
    {
    }

    public virtual void onTouchUp(Vector2 pos)
    {
    }

    public virtual void onTouchHold()
    {
    }

    public void AddOnClickListener(Action<FENSALIXButtonBase> listener)
    {
        onClick += listener;
    }

    public void setFensalixEnable(bool enable)
    {
        fensalixEnable = enable;
    }

    /// <summary>
    /// Shows the sprite at the Resources path.
    /// </summary>
    public void setSprite(string path)
    {
        imgMain.sprite = Resources.Load<Sprite>(path);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (fensalixEnable)
        {
            pressing = true;
            onTouchDown(eventData.position);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (pressing)
        {
            pressing = false;
            onTouchUp(eventData.position);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (fensalixEnable && onClick != null)
        {
            onClick(this);
        }
    }
}
