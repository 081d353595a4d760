/*
 * Null-tolerant readers over a LitJson tree. Lookups by key or index, and walks over an object's
 * values or an array's items, all give null or an empty sequence where a throwing LitJson call
 * might be expected. The As* readers unwrap a scalar leaf through Value and then convert it with
 * Convert under the invariant culture. Chained calls such as
 * json.GetChild("a").GetChild(0).AsInt32(5) therefore fall through to the default at the first
 * missing step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LitJson;

// Reading LitJson trees: a missing child is null, and reading a null child gives the default.
// Children are JsonData, whose foreach walks an array (on an IJsonWrapper variable foreach takes
// the dictionary enumerator, which throws for arrays).
public static class JsonDataExtensions
{
    public static JsonData GetChild(this IJsonWrapper json, string key)
    {
        // Only an object is indexed by key, so an array, a scalar or a null json returns null.
        return json != null && json.IsObject ? (JsonData)((IDictionary)json)[key] : null;
    }

    public static JsonData GetChild(this IJsonWrapper json, int index)
    {
        // The bounds are checked before indexing, so index 3 on a three-item array, or index -1,
        // returns null.
        return json != null && json.IsArray && index >= 0 && index < ((IList)json).Count ? (JsonData)((IList)json)[index] : null;
    }

    public static bool TryGetChild(this IJsonWrapper json, string key, out IJsonWrapper child)
    {
        // GetChild handles a null json, so this returns false there too. The two overloads differ
        // only in the type of the out parameter.
        child = json.GetChild(key);
        return child != null;
    }

    public static bool TryGetChild(this IJsonWrapper json, string key, out JsonData child)
    {
        child = json.GetChild(key);
        return child != null;
    }

    // The items of an array or the values of an object; none for null.
    public static IEnumerable<IJsonWrapper> GetChilds(this IJsonWrapper json)
    {
        if (json == null)
            return Enumerable.Empty<IJsonWrapper>();
        // An object yields its values without their keys; anything else is enumerated as a list.
        return (json.IsObject ? ((IDictionary)json).Values : (IEnumerable)(IList)json).Cast<IJsonWrapper>();
    }

    public static IEnumerable<KeyValuePair<string, IJsonWrapper>> GetChildsKeyValuePair(this IJsonWrapper json)
    {
        // The cast runs when enumeration begins, because this is an iterator. Each key comes out
        // as a string paired with its child.
        foreach (DictionaryEntry entry in (IDictionary)json)
            yield return new KeyValuePair<string, IJsonWrapper>((string)entry.Key, (IJsonWrapper)entry.Value);
    }

    /// <summary>
    /// Boxes a scalar leaf as its CLR value. An array, an object or a null json gives null, which
    /// each As* method replaces with its def.
    /// </summary>
    static object Value(IJsonWrapper json)
    {
        if (json == null) return null;
        if (json.IsString) return json.GetString();
        if (json.IsInt) return json.GetInt();
        if (json.IsLong) return json.GetLong();
        if (json.IsDouble) return json.GetDouble();
        if (json.IsBoolean) return json.GetBoolean();
        return null;
    }

    public static int AsInt32(this IJsonWrapper json, int def = 0)
    {
        object value = Value(json);
        // Convert does the cross-type work: the string "12" gives 12, true gives 1, and 3.7 rounds
        // to 4. A string that is not a number throws rather than returning def.
        return value == null ? def : Convert.ToInt32(value, CultureInfo.InvariantCulture);
    }

    public static long AsInt64(this IJsonWrapper json, long def = 0)
    {
        object value = Value(json);
        return value == null ? def : Convert.ToInt64(value, CultureInfo.InvariantCulture);
    }

    public static float AsSingle(this IJsonWrapper json, float def = 0f)
    {
        object value = Value(json);
        return value == null ? def : Convert.ToSingle(value, CultureInfo.InvariantCulture);
    }

    public static double AsDouble(this IJsonWrapper json, double def = 0.0)
    {
        object value = Value(json);
        return value == null ? def : Convert.ToDouble(value, CultureInfo.InvariantCulture);
    }

    public static bool AsBoolean(this IJsonWrapper json, bool def = false)
    {
        object value = Value(json);
        // A string must read True or False in any case, and a number counts as true when it is
        // non-zero.
        return value == null ? def : Convert.ToBoolean(value, CultureInfo.InvariantCulture);
    }

    public static string AsString(this IJsonWrapper json, string def = null)
    {
        object value = Value(json);
        // Numbers are formatted with the invariant culture, so 1.5 gives "1.5" whatever the
        // device's locale.
        return value == null ? def : Convert.ToString(value, CultureInfo.InvariantCulture);
    }
}
