// Stand-in for SimpleJSON (JSON.Parse, JSONNode, JSONArray, JSONObject): the parsing is handed on to
// Newtonsoft.Json's JToken. A missing key or index reads as SimpleJSON's lazy node: 0, "" as Value,
// null as a string, and an empty array or object.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON) { return JSONNode.Parse(aJSON); }
    }

    public class JSONNode
    {
        internal readonly JToken token;
        internal JSONNode(JToken token) { this.token = token; }

        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrWhiteSpace(aJSON)) return null;
            using (var r = new JsonTextReader(new StringReader(aJSON)) { DateParseHandling = DateParseHandling.None })
                return Wrap(JToken.ReadFrom(r));
        }

        internal static JSONNode Wrap(JToken t)
        {
            if (t is JArray) return new JSONArray((JArray)t);
            if (t is JObject) return new JSONObject((JObject)t);
            return new JSONNode(t);
        }

        /// <summary>
        /// Get-only in this stub, so no node can be changed. SimpleJSON's string and int indexers
        /// can also set values.
        /// </summary>
        public JSONNode this[string aKey] { get { var o = token as JObject; return Wrap(o == null ? null : o[aKey]); } }
        public JSONNode this[int aIndex] { get { var a = token as JArray; return Wrap(a != null && aIndex >= 0 && aIndex < a.Count ? a[aIndex] : null); } }
        public int Count { get { var c = token as JContainer; return c == null ? 0 : c.Count; } }

        /// <summary>
        /// Get-only here. SimpleJSON's Value can also be set.
        /// </summary>
        public string Value
        {
            get
            {
                var v = token as JValue;
                if (v == null) return "";
                return v.Type == JTokenType.String ? (string)v : v.ToString(Formatting.None);
            }
        }

        public double AsDouble { get { double d; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0.0; } }
        public float AsFloat { get { return (float)AsDouble; } }
        public int AsInt { get { return (int)AsDouble; } }
        public JSONArray AsArray { get { return token == null ? new JSONArray(new JArray()) : this as JSONArray; } }
        public JSONObject AsObject { get { return token == null ? new JSONObject(new JObject()) : this as JSONObject; } }

        public static implicit operator string(JSONNode d)
        {
            return d == null || d.token == null || d.token.Type == JTokenType.Null ? null : d.Value;
        }

        public override string ToString() { return token == null ? "" : token.ToString(Formatting.None); }
    }

    public class JSONArray : JSONNode, IEnumerable<JSONNode>
    {
        internal JSONArray(JArray a) : base(a) { }
        public IEnumerator<JSONNode> GetEnumerator() { foreach (var t in (JArray)token) yield return Wrap(t); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class JSONObject : JSONNode, IEnumerable<KeyValuePair<string, JSONNode>>
    {
        internal JSONObject(JObject o) : base(o) { }
        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            foreach (var p in (JObject)token) yield return new KeyValuePair<string, JSONNode>(p.Key, Wrap(p.Value));
        }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
