using UnityEngine;

public static class FensalixFactory
{
    /// <summary>
    /// A new copy of the prefab at the Resources path, returned as its T.
    /// </summary>
    public static T createFENSALIXFromPath<T>(string path, bool active) where T : Component
    {
        T obj = Object.Instantiate(Resources.Load<T>(path));
        obj.gameObject.SetActive(active);
        return obj;
    }
}
