using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class ShortCut
{
    // The component T on the child at path under root (null when there is no such child).
    public static T GetComp<T>(this Component root, string path)
    {
        Transform child = root.transform.Find(path);
        return child == null ? default(T) : child.GetComponent<T>();
    }

    // A column of a database row as T; an enum column holds its number or its name.
    public static T Get<T>(this Dictionary<string, object> row, string column)
    {
        object value = row[column];
        if (typeof(T).IsEnum)
            return (T)(value is string ? Enum.Parse(typeof(T), (string)value) : Enum.ToObject(typeof(T), value));
        return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
    }

    // Distance between a and b on the ground plane (x, z).
    public static float MagnitudeInVector2(Vector3 a, Vector3 b)
    {
        return Vector2.Distance(VectorMapper.FromXZ(a), VectorMapper.FromXZ(b));
    }
}
