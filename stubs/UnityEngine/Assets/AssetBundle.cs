// Stand-in for the Unity engine: AssetBundle. A bundle file is plain text, one asset a line:
// "name" (a blank asset of the asked type), "name #Tag @Layer: Comp1, Comp2" (a prefab carrying these components, its
// tag and layer optional, its children on the indented lines below, as in the scene table) or
// "name = text" (a text asset with that text); "#" starts a comment. Any other bytes make a bundle that
// answers every name with a blank placeholder (no text asset: data is real or absent).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        sealed class Entry { public string name, components, text; }
        List<Entry> m_Entries;

        static AssetBundle Make(string name, byte[] data)
        {
            var b = new AssetBundle { name = name };
            if (data.Length == 0 || data.Contains((byte)0)) return b;
            b.m_Entries = new List<Entry>();
            foreach (var raw in Encoding.UTF8.GetString(data).Split('\n'))
            {
                var line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (char.IsWhiteSpace(raw[0]) && b.m_Entries.Count > 0) { b.m_Entries[b.m_Entries.Count - 1].components += "\n" + line; continue; }
                int eq = line.IndexOf('='), colon = line.IndexOf(':');
                int cut = eq >= 0 && (colon < 0 || eq < colon) ? eq : colon;
                var head = cut < 0 ? line : line.Substring(0, cut);
                int mark = head.IndexOfAny(new[] { '#', '@' });
                var e = new Entry { name = (mark < 0 ? head : head.Substring(0, mark)).Trim() };
                if (cut == eq && cut >= 0) e.text = line.Substring(eq + 1).Trim();
                // A prefab's own tag and layer lead its components, as Assets.Build reads them.
                else if (cut >= 0 || mark >= 0) e.components = (mark < 0 ? "" : head.Substring(mark) + ":") + (cut < 0 ? "" : line.Substring(colon + 1));
                b.m_Entries.Add(e);
            }
            return b;
        }

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            return Make(Path.GetFileNameWithoutExtension(path), File.ReadAllBytes(path));
        }
        public static AssetBundle LoadFromMemory(byte[] binary) { return Make("", binary ?? new byte[0]); }
        /// <summary>
        /// Unity's async request finishes the load over later frames. Here the bundle is loaded in
        /// full before the request is made.
        /// </summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return AssetBundleCreateRequest.Done(LoadFromFile(path)); }
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) { return AssetBundleCreateRequest.Done(LoadFromMemory(binary)); }

        static bool Matches(Entry e, string n)
        {
            return string.Equals(e.name, n, StringComparison.OrdinalIgnoreCase) || string.Equals(Path.GetFileNameWithoutExtension(e.name), n, StringComparison.OrdinalIgnoreCase);
        }

        Object Asset(Entry e, Type type)
        {
            if (e.text != null && type.IsAssignableFrom(typeof(TextAsset)))
                return Assets.Cached(name + "/" + e.name + "=", () => new TextAsset(e.text) { name = Path.GetFileNameWithoutExtension(e.name) });
            if (e.text != null && typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var data = Assets.Cached(name + "/" + e.name + "=data", () => AssetData.Load(e.text, Path.GetFileNameWithoutExtension(e.name), type, n => LoadAsset(n, typeof(GameObject)) as GameObject));
                return type.IsInstanceOfType(data) ? data : null;
            }
            return Assets.Placeholder(name + "/" + Path.GetFileNameWithoutExtension(e.name), type, e.components);
        }

        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
        public Object LoadAsset(string name, Type type)
        {
            if (m_Entries == null) return type == typeof(TextAsset) ? null : Assets.Placeholder(this.name + "/" + name, type);
            var e = m_Entries.FirstOrDefault(x => Matches(x, name));
            return e == null ? null : Asset(e, type);
        }
        /// <summary>
        /// Gives only the named asset, without the sub-assets that Unity's call adds alongside it.
        /// </summary>
        public T[] LoadAssetWithSubAssets<T>(string name) where T : Object { var a = LoadAsset<T>(name); return a == null ? new T[0] : new[] { a }; }
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return LoadAssetAsync(name, typeof(T)); }
        public AssetBundleRequest LoadAssetAsync(string name, Type type) { var a = LoadAsset(name, type); return AssetBundleRequest.Done(a, a == null ? new Object[0] : new[] { a }); }
        public Object[] LoadAllAssets() { return LoadAllAssets(typeof(Object)); }
        public T[] LoadAllAssets<T>() where T : Object { return LoadAllAssets(typeof(T)).Cast<T>().ToArray(); }
        public Object[] LoadAllAssets(Type type) { return (m_Entries ?? new List<Entry>()).Select(e => Asset(e, type)).Where(a => a != null && type.IsInstanceOfType(a)).ToArray(); }
        /// <summary>
        /// Unity returns each asset's full project path in lower case. This stub lowercases the
        /// entry names as written in the bundle file.
        /// </summary>
        public string[] GetAllAssetNames() { return (m_Entries ?? new List<Entry>()).Select(e => e.name.ToLowerInvariant()).ToArray(); }
        public bool Contains(string name) { return m_Entries == null || m_Entries.Any(e => Matches(e, name)); }
        /// <summary>
        /// Marks the bundle destroyed whatever the flag says. Unlike Unity's Unload(true), assets
        /// already loaded from it are not destroyed.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { m_Destroyed = true; }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; private set; }
        internal static AssetBundleCreateRequest Done(AssetBundle b) { var r = new AssetBundleCreateRequest { assetBundle = b }; r.Complete(); return r; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; private set; }
        public Object[] allAssets { get; private set; }
        internal static AssetBundleRequest Done(Object a, Object[] all) { var r = new AssetBundleRequest { asset = a, allAssets = all }; r.Complete(); return r; }
    }
}
