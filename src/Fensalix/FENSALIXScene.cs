using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Root of a screen. SceneManager hands the scene data to onSceneLoaded; input from InputManager
/// arrives through DidReceivedInput.
/// </summary>
public abstract class FENSALIXScene : FensalixUIBaseObject
{
    public Canvas CanvasContainer { get; set; }

    public abstract void onSceneLoaded(Dictionary<string, object> data);

    public virtual void DidReceivedInput(InputManager.InputControl control, Vector2 screenPos, Dictionary<string, object> data = null)
    {
    }

    /// <summary>
    /// Gives every Text under the scene, inactive ones too, the current language's font of its
    /// style.
    /// </summary>
    public void SwitchFont()
    {
        foreach (var text in GetComponentsInChildren<Text>(true))
        {
            text.font = LanguageMgr.Instance.getFontByStyle(LanguageMgr.Instance.getFontStyle(text.font));
        }
    }
}
