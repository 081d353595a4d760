// Stand-in for the BSON library that src/TALNEZO calls (namespace BSON: BSONValue, BSONObject,
// SimpleBSON.Load/Dump); the encoding is handed on to Newtonsoft.Json.Bson. src/BSON/ObjectId.cs is
// the game's own.
using System.IO;
using Newtonsoft.Json.Bson;
using Newtonsoft.Json.Linq;

namespace BSON
{
    public class BSONValue
    {
        internal readonly JToken token;
        internal BSONValue(JToken token) { this.token = token; }
        internal static BSONValue Wrap(JToken t) { return t is JObject ? new BSONObject((JObject)t) : t == null ? null : new BSONValue(t); }

        public static implicit operator int(BSONValue v) { return (int)v.token; }
        public static implicit operator long(BSONValue v) { return (long)v.token; }
        public static implicit operator double(BSONValue v) { return (double)v.token; }
        public static implicit operator bool(BSONValue v) { return (bool)v.token; }
        public static implicit operator string(BSONValue v) { return (string)v.token; }
        public static implicit operator BSONValue(int v) { return new BSONValue(v); }
        public static implicit operator BSONValue(long v) { return new BSONValue(v); }
        public static implicit operator BSONValue(double v) { return new BSONValue(v); }
        public static implicit operator BSONValue(bool v) { return new BSONValue(v); }
        public static implicit operator BSONValue(string v) { return new BSONValue(v); }
    }

    public class BSONObject : BSONValue
    {
        public BSONObject() : base(new JObject()) { }
        internal BSONObject(JObject o) : base(o) { }
        public BSONValue this[string key]
        {
            get { return Wrap(((JObject)token)[key]); }
            set { ((JObject)token)[key] = value?.token; }
        }
    }

    public static class SimpleBSON
    {
        public static BSONObject Load(byte[] buf)
        {
            using (var r = new BsonDataReader(new MemoryStream(buf))) return new BSONObject(JObject.Load(r));
        }

        public static byte[] Dump(BSONObject obj)
        {
            var ms = new MemoryStream();
            using (var w = new BsonDataWriter(ms)) obj.token.WriteTo(w);
            return ms.ToArray();
        }
    }
}
