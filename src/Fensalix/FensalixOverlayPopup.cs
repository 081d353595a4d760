using UnityEngine;

/// <summary>
/// A popup over the scene. Subclasses animate show and hide and call the callbacks at the end.
/// </summary>
public class FensalixOverlayPopup : FensalixUIBaseObject
{
    public virtual void show()
    {
        gameObject.SetActive(true);
        showCallBack();
    }

    public virtual void hide()
    {
        hideCallBack();
    }

    public void showCallBack()
    {
    }

    public void hideCallBack()
    {
        gameObject.SetActive(false);
    }
}
