using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A button with one click callback; while not enabled, clicks are ignored.
/// </summary>
public class UICustomButtonBase : MonoBehaviour, IPointerClickHandler, IPointerDownHandler
{
    public delegate void OnClick();

    /// <summary>
    /// The prefab's inner image, or the first Image under this object.
    /// </summary>
    public Image innerImage;

    private OnClick onClick;
    private bool isEnabled = true;

    public bool enable
    {
        set { isEnabled = value; }
    }

    private void Awake()
    {
        if (innerImage == null)
        {
            innerImage = GetComponentInChildren<Image>();
        }
    }

    /// <summary>
    /// Replaces the callback set before.
    /// </summary>
    public void SetOnClickCallback(OnClick callback)
    {
        onClick = callback;
    }

    // The press is the button's, not a parent's that takes presses.
    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (isEnabled && onClick != null)
        {
            onClick();
        }
    }
}
