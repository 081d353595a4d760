// Stand-in for the Unity engine: the serialized data of a data asset (a ScriptableObject) given as JSON text,
// field name to value, as a real data file under Resources/ or as an asset bundle entry's text. A reference to
// another asset is its Resources path; fields the text leaves out get blank values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace UnityEngine.StandIn
{
    internal static class AssetData
    {
        internal static Object Load(string text, string name, Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = name;
            Apply(so, (Dictionary<string, object>)new Parser(text).Value());
            Assets.FillFields(so, null, 1);
            Lifecycle.CallOn(so, "Awake");
            Lifecycle.CallOn(so, "OnEnable");
            return so;
        }

        static void Apply(object target, Dictionary<string, object> data)
        {
            foreach (var f in Assets.Fields(target.GetType()))
            {
                object v;
                if (!f.IsNotSerialized && data.TryGetValue(f.Name, out v)) f.SetValue(target, Convert(v, f.FieldType));
            }
        }

        static object Convert(object v, Type type)
        {
            if (v == null) return null;
            if (type.IsEnum) return v is string ? Enum.Parse(type, (string)v) : Enum.ToObject(type, System.Convert.ToInt64(v, CultureInfo.InvariantCulture));
            if (typeof(Object).IsAssignableFrom(type)) return Resources.Load((string)v, type);
            if (type.IsArray)
            {
                var list = (List<object>)v;
                var a = Array.CreateInstance(type.GetElementType(), list.Count);
                for (int i = 0; i < list.Count; i++) a.SetValue(Convert(list[i], type.GetElementType()), i);
                return a;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(type);
                foreach (var e in (List<object>)v) l.Add(Convert(e, type.GetGenericArguments()[0]));
                return l;
            }
            var d = v as Dictionary<string, object>;
            if (d != null)
            {
                object o = Activator.CreateInstance(type, true);
                Apply(o, d);
                return o;
            }
            return System.Convert.ChangeType(v, type, CultureInfo.InvariantCulture);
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
