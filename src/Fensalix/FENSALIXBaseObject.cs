using UnityEngine;

/// <summary>
/// The studio's base behaviour: components found by their child path.
/// </summary>
public class FENSALIXBaseObject : MonoBehaviour
{
    /// <summary>
    /// The T on the child at path (a Transform.Find path), or null when either is missing.
    /// </summary>
    public T GetComp<T>(string path)
    {
        var child = transform.Find(path);
        return child == null ? default(T) : child.GetComponent<T>();
    }
}
