// Stand-in for the Unity engine: the serialized data of a data asset (a ScriptableObject) given as JSON text,
// field name to value, as a real data file under Resources/ or as an asset bundle entry's text. A reference to
// another asset is its Resources path (or, in a bundle, another asset of the bundle); "$type" names a subclass to make;
// fields the text leaves out get blank values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine.StandIn
{
    internal static class AssetData
    {
        // "$type" names the data asset's class where it is a subclass of the asked type; find gives a referenced
        // object (an asset of the same bundle) by name.
        internal static Object Load(string text, string name, Type type, Func<string, GameObject> find = null)
        {
            var data = (Dictionary<string, object>)new Parser(text).Value();
            object sub;
            if (data.TryGetValue("$type", out sub) && data.Remove("$type") && type.IsAssignableFrom(Assets.FindType((string)sub) ?? typeof(object)))
                type = Assets.FindType((string)sub);
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = name;
            Apply(so, data, find);
            Assets.FillFields(so, null, 1);
            Lifecycle.CallOn(so, "Awake");
            Lifecycle.CallOn(so, "OnEnable");
            return so;
        }

        // Sets a component's values from JSON text; find gives a referenced object by its path.
        internal static void Set(object target, string json, Func<string, GameObject> find)
        {
            Apply(target, (Dictionary<string, object>)new Parser(json).Value(), find);
        }

        // The values go to the fields of that name (the game's types), else to the properties (the engine's).
        static void Apply(object target, Dictionary<string, object> data, Func<string, GameObject> find = null)
        {
            var type = target.GetType();
            foreach (var pair in data)
            {
                var f = Assets.Fields(type).FirstOrDefault(x => x.Name == pair.Key && !x.IsNotSerialized);
                var p = f != null ? null : type.GetProperty(pair.Key, BindingFlags.Instance | BindingFlags.Public);
                if (f != null) f.SetValue(target, Convert(pair.Value, f.FieldType, find));
                else if (p != null && p.CanWrite) p.SetValue(target, Convert(pair.Value, p.PropertyType, find), null);
                else Debug.LogWarning("No field " + pair.Key + " on " + type.Name);
            }
        }

        static object Convert(object v, Type type, Func<string, GameObject> find = null)
        {
            if (v == null) return null;
            if (type.IsEnum) return v is string ? Enum.Parse(type, (string)v) : Enum.ToObject(type, System.Convert.ToInt64(v, CultureInfo.InvariantCulture));
            if (typeof(Object).IsAssignableFrom(type) && v is Dictionary<string, object>)
            {
                // An asset of its own with these values, e.g. a physics material's bounciness.
                var asset = (Object)Activator.CreateInstance(type, true);
                Apply(asset, (Dictionary<string, object>)v, find);
                return asset;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                var go = find == null ? null : find((string)v);
                if (go == null) return Resources.Load((string)v, type);
                return type == typeof(GameObject) ? go : (object)go.m_Components.FirstOrDefault(type.IsInstanceOfType);
            }
            var list = v as List<object>;
            if (typeof(Events.UnityEventBase).IsAssignableFrom(type)) return Persistent((Events.UnityEventBase)Activator.CreateInstance(type, true), list, find);
            if (list != null && type.IsValueType && !type.IsPrimitive)
                return Activator.CreateInstance(type, list.Select(x => (object)System.Convert.ToSingle(x, CultureInfo.InvariantCulture)).ToArray());
            if (type.IsArray)
            {
                var a = Array.CreateInstance(type.GetElementType(), list.Count);
                for (int i = 0; i < list.Count; i++) a.SetValue(Convert(list[i], type.GetElementType(), find), i);
                return a;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(type);
                foreach (var e in list) l.Add(Convert(e, type.GetGenericArguments()[0], find));
                return l;
            }
            var d = v as Dictionary<string, object>;
            if (d != null)
            {
                object o = Activator.CreateInstance(type, true);
                Apply(o, d, find);
                return o;
            }
            return System.Convert.ChangeType(v, type, CultureInfo.InvariantCulture);
        }

        // An event's persistent calls, [{"target": "Path", "method": "Component.Method", "arg": value}]: the method of that
        // component of the object at the path, given the fixed argument, or the event's arguments where "arg" is left out.
        static Events.UnityEventBase Persistent(Events.UnityEventBase e, List<object> calls, Func<string, GameObject> find)
        {
            foreach (Dictionary<string, object> call in calls)
            {
                var name = (string)call["method"];
                int dot = name.LastIndexOf('.');
                var target = find((string)call["target"]).m_Components.First(c => c.GetType().Name == name.Substring(0, dot) || c.GetType().FullName == name.Substring(0, dot));
                var m = target.GetType().GetMethod(name.Substring(dot + 1), BindingFlags.Instance | BindingFlags.Public);
                object arg;
                var fixedArgs = call.TryGetValue("arg", out arg) ? new[] { Convert(arg, m.GetParameters()[0].ParameterType, find) } : null;
                e.m_Persistent.Add(args => m.Invoke(target, fixedArgs ?? args));
            }
            return e;
        }

        // A list split at its top-level commas (not those inside braces, brackets or quotes).
        internal static IEnumerable<string> SplitTop(string s)
        {
            int depth = 0, start = 0;
            bool quoted = false;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '"' && (i == 0 || s[i - 1] != '\\')) quoted = !quoted;
                else if (!quoted && (c == '{' || c == '[')) depth++;
                else if (!quoted && (c == '}' || c == ']')) depth--;
                else if (!quoted && depth == 0 && c == ',') { yield return s.Substring(start, i - start); start = i + 1; }
            }
            yield return s.Substring(start);
        }

        sealed class Parser
        {
            readonly string s;
            int i;
            internal Parser(string text) { s = text; }

            void Skip() { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }

            internal object Value()
            {
                Skip();
                char c = s[i];
                if (c == '{')
                {
                    var d = new Dictionary<string, object>();
                    i++; Skip();
                    while (s[i] != '}')
                    {
                        var key = (string)Value(); Skip(); i++;
                        d[key] = Value(); Skip();
                        if (s[i] == ',') { i++; Skip(); }
                    }
                    i++;
                    return d;
                }
                if (c == '[')
                {
                    var l = new List<object>();
                    i++; Skip();
                    while (s[i] != ']')
                    {
                        l.Add(Value()); Skip();
                        if (s[i] == ',') { i++; Skip(); }
                    }
                    i++;
                    return l;
                }
                if (c == '"')
                {
                    var sb = new StringBuilder();
                    for (i++; s[i] != '"'; i++)
                    {
                        if (s[i] != '\\') { sb.Append(s[i]); continue; }
                        char e = s[++i];
                        if (e == 'u') { sb.Append((char)int.Parse(s.Substring(i + 1, 4), NumberStyles.HexNumber)); i += 4; }
                        else sb.Append(e == 'n' ? '\n' : e == 't' ? '\t' : e == 'r' ? '\r' : e);
                    }
                    i++;
                    return sb.ToString();
                }
                int start = i;
                while (i < s.Length && ",}] \t\r\n".IndexOf(s[i]) < 0) i++;
                var word = s.Substring(start, i - start);
                if (word == "true" || word == "false") return word == "true";
                if (word == "null") return null;
                return double.Parse(word, CultureInfo.InvariantCulture);
            }
        }
    }
}
