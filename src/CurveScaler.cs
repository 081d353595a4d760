using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This also runs in the editor, so enabling the component pushes the stored value to every element
/// without entering play mode.
/// </summary>
[ExecuteInEditMode]
public class CurveScaler : MonoBehaviour
{
    [SerializeField]
    List<ScaleElement> scaleElements; // assign the elements which you want to scale with an AnimationCurve
    [SerializeField]
    float value;

    void OnEnable()
    {
        UpdateValues();
    }

    void UpdateValues()
    {
        foreach (ScaleElement se in scaleElements)
            se.Value = value;
    }

    public void UpdateValues(float newValue)
    {
        value = newValue;
        UpdateValues();
    }
}
