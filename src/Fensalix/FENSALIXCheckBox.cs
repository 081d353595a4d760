using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A click flips IsOn and tells the listeners; setting IsOn from code tells nobody. A disabled
/// box ignores clicks.
/// </summary>
public class FENSALIXCheckBox : MonoBehaviour, IPointerClickHandler
{
    private Action<FENSALIXCheckBox, bool> onValueChanged;
    private bool fensalixEnable = true;

    public bool IsOn { get; set; }

    public void setFensalixEnable(bool enable)
    {
        fensalixEnable = enable;
    }

    public void addValueChangeListener(Action<FENSALIXCheckBox, bool> listener)
    {
        onValueChanged += listener;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!fensalixEnable)
        {
            return;
        }
        IsOn = !IsOn;
        if (onValueChanged != null)
        {
            onValueChanged(this, IsOn);
        }
    }
}
