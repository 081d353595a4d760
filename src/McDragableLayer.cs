using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The selfie's sticker layer: a sticker picked from the gallery appears in the middle of the
// layer, follows the finger that drags it, and is thrown away when dropped on the trash button.
public class McDragableLayer : MonoBehaviour
{
    public event Action DidStartDragEvent;
    public event Action DidEndDragEvent;

    readonly List<Image> stickers = new List<Image>();
    Image dragging;
    int fingerId;

    public void createSticker(Sprite sprite)
    {
        var go = new GameObject(sprite.name, typeof(RectTransform), typeof(Image));
        go.transform.SetParent(transform, false);
        Image sticker = go.GetComponent<Image>();
        sticker.sprite = sprite;
        sticker.SetNativeSize();
        stickers.Add(sticker);
    }

    // Takes the touches that grab, drag or drop a sticker; true when this frame's touch was one.
    public bool handleTouch()
    {
        bool handled = false;
        foreach (Touch touch in Input.touches)
        {
            if (dragging == null && touch.phase == TouchPhase.Began)
            {
                // The sticker drawn on top is grabbed first.
                dragging = stickers.FindLast(s => Contains(s.rectTransform, touch.position));
                if (dragging == null)
                    continue;
                fingerId = touch.fingerId;
                dragging.transform.SetAsLastSibling();
                if (DidStartDragEvent != null)
                    DidStartDragEvent();
                handled = true;
            }
            else if (dragging != null && touch.fingerId == fingerId)
            {
                Vector2 local;
                RectTransform parent = (RectTransform)transform;
                if (RectTransformUtility.ScreenPointToLocalPointInRectangle(parent, touch.position, EventCamera(), out local))
                    dragging.rectTransform.localPosition = local;
                if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    Transform trash = transform.Find("BtnTrash");
                    if (trash != null && Contains((RectTransform)trash, touch.position))
                    {
                        stickers.Remove(dragging);
                        Destroy(dragging.gameObject);
                    }
                    dragging = null;
                    if (DidEndDragEvent != null)
                        DidEndDragEvent();
                }
                handled = true;
            }
        }
        return handled;
    }

    bool Contains(RectTransform rect, Vector2 screenPoint)
    {
        Vector2 local;
        return RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, screenPoint, EventCamera(), out local) && rect.rect.Contains(local);
    }

    Camera EventCamera()
    {
        Canvas canvas = GetComponentInParent<Canvas>();
        return canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;
    }
}
