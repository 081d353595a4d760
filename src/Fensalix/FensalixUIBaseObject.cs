using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the UI pieces (HUDs, scenes, popups, buttons).
/// </summary>
public class FensalixUIBaseObject : FENSALIXBaseObject
{
    public RectTransform rectTransform
    {
        get { return GetComponent<RectTransform>(); }
    }

    public virtual void Awake()
    {
    }

    public virtual void Start()
    {
    }

    /// <summary>
    /// The T of each direct child of the node at path, in child order; children without one are
    /// skipped.
    /// </summary>
    public T[] GetChildComps<T>(string path)
    {
        var comps = new List<T>();
        foreach (Transform child in transform.Find(path))
        {
            var comp = child.GetComponent<T>();
            if (comp != null)
            {
                comps.Add(comp);
            }
        }
        return comps.ToArray();
    }
}
