using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// The studio's general helpers; most can also be called as extension methods.
public static class Helper
{
    public enum GetAddComponentReslut
    {
        HadExist,   // the reference was already set
        Found,      // taken from the object
        Added,      // added to the object
    }

    #region Collections
    // The value under key, or def when the key is absent (logged when warnIfMissing).
    public static TValue GetOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, TValue def = default(TValue), bool warnIfMissing = false)
    {
        TValue value;
        if (dict.TryGetValue(key, out value))
            return value;
        if (warnIfMissing)
            Debug.LogWarningFormat("Key {0} not found", key);
        return def;
    }

    // The value under key; when absent, the one make returns, which is stored under key.
    public static TValue GetOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, Func<TValue> make)
    {
        TValue value;
        if (!dict.TryGetValue(key, out value))
            dict[key] = value = make();
        return value;
    }

    // The value under key; when absent, a new one, stored under key unless add is false.
    public static TValue GetOrConstruct<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, bool add = true) where TValue : new()
    {
        TValue value;
        if (!dict.TryGetValue(key, out value))
        {
            value = new TValue();
            if (add)
                dict[key] = value;
        }
        return value;
    }

    public static T RandomValue<T>(this ICollection<T> items)
    {
        return items.ElementAt(UnityEngine.Random.Range(0, items.Count));
    }

    // True for null as for no items.
    public static bool IsEmpty<T>(this ICollection<T> items)
    {
        return items == null || items.Count == 0;
    }

    public static bool HasDuplicatedItems<T>(this ICollection<T> items)
    {
        return new HashSet<T>(items).Count != items.Count;
    }

    // Each item that occurs more than once, once.
    public static IEnumerable<T> AllDuplicatedItems<T>(this ICollection<T> items)
    {
        return items.GroupBy(item => item).Where(group => group.Count() > 1).Select(group => group.Key);
    }

    // The items grouped by key, in their order.
    public static Dictionary<TKey, T[]> SplitMany<T, TKey>(this IEnumerable<T> items, Func<T, TKey> key)
    {
        return items.GroupBy(key).ToDictionary(group => group.Key, group => group.ToArray());
    }

    // Inserts after every item that does not sort after it, so equal items keep their order.
    public static void InsertInOrdered<T>(this List<T> list, T item) where T : IComparable<T>
    {
        int index = list.Count;
        while (index > 0 && list[index - 1].CompareTo(item) > 0)
            index--;
        list.Insert(index, item);
    }

    public static bool ContainsIndex(Array array, int index)
    {
        return index >= 0 && index < array.Length;
    }

    // Sets list[index], first growing the list with default values up to it.
    public static void AllocateAndAssign<T>(List<T> list, int index, T value)
    {
        while (list.Count <= index)
            list.Add(default(T));
        list[index] = value;
    }

    public static void SafeInvoke<T>(this Action<T> action, T arg)
    {
        if (action != null)
            action(arg);
    }
    #endregion

    #region Numbers and vectors
    // value's place between inMin and inMax, carried over to outMin..outMax (not clamped).
    public static float ReMapLerp(float value, float inMin, float inMax, float outMin, float outMax)
    {
        return outMin + (value - inMin) * (outMax - outMin) / (inMax - inMin);
    }

    public static float ReMapLerpClamped(float value, float inMin, float inMax, float outMin, float outMax)
    {
        return Mathf.Lerp(outMin, outMax, Mathf.InverseLerp(inMin, inMax, value));
    }

    // Clamps a periodic value (an angle) into min..max: value is first moved by whole periods
    // into min..min + period, and outside max goes to the nearer end. E.g. 350 in -30..30
    // (period 360) gives -10, and 100 gives 30.
    public static float ClampRepeated(float value, float min, float max, float period)
    {
        float v = min + Mathf.Repeat(value - min, period);
        if (v <= max)
            return v;
        return v - max < min + period - v ? max : min;
    }

    public static Vector3 Clamp(Vector3 value, Vector3 min, Vector3 max)
    {
        return Vector3.Max(min, Vector3.Min(max, value));
    }

    public static Vector3 Clamp(Vector3 value, Bounds bounds)
    {
        return Clamp(value, bounds.min, bounds.max);
    }

    public static bool GetIntersectionPoint(Ray ray, Plane plane, out Vector3 point)
    {
        float enter;
        bool hit = plane.Raycast(ray, out enter);
        point = hit ? ray.GetPoint(enter) : Vector3.zero;
        return hit;
    }

    public static Vector3 ScreenToWorldPoint(Camera camera, Vector2 screenPos, float distance)
    {
        return camera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, distance));
    }
    #endregion

    #region Objects and components
    // Depth first, self included; null when no object under root has the name.
    public static Transform DeepFindChild(Transform root, string name)
    {
        if (root.name == name)
            return root;
        foreach (Transform child in root)
        {
            Transform found = DeepFindChild(child, name);
            if (found != null)
                return found;
        }
        return null;
    }

    // The object and everything under it.
    public static void ForEachChildren(GameObject root, Action<GameObject> action)
    {
        action(root);
        foreach (Transform child in root.transform)
            ForEachChildren(child.gameObject, action);
    }

    public static T FindComponent<T>(GameObject root)
    {
        return root.GetComponentInChildren<T>(true);
    }

    // The components T on the object and on everything under it, inactive ones too.
    public static T[] DeepGetComponents<T>(this GameObject root)
    {
        return root.GetComponentsInChildren<T>(true);
    }

    // Fills component, unless already set, with the object's T, adding one when it has none.
    public static GetAddComponentReslut GetOrAddComponent<T>(this GameObject gameObject, ref T component) where T : Component
    {
        if (component != null)
            return GetAddComponentReslut.HadExist;
        component = gameObject.GetComponent<T>();
        if (component != null)
            return GetAddComponentReslut.Found;
        component = gameObject.AddComponent<T>();
        return GetAddComponentReslut.Added;
    }

    public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
    {
        T component = null;
        GetOrAddComponent(gameObject, ref component);
        return component;
    }

    public static T GetOrAddComponent<T>(this Component component) where T : Component
    {
        return GetOrAddComponent<T>(component.gameObject);
    }

    public static void SetEnableEmission(this ParticleSystem particles, bool enable)
    {
        ParticleSystem.EmissionModule emission = particles.emission;
        emission.enabled = enable;
    }

    public static void ToggleKeyword(this Material material, string keyword, bool enable)
    {
        if (enable)
            material.EnableKeyword(keyword);
        else
            material.DisableKeyword(keyword);
    }
    #endregion
}
