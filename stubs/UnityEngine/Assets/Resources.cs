// Stand-in for the Unity engine: Resources. Files in the repository's Resources folder are real text assets;
// every other asset is a blank placeholder of the asked type and name (StandIn/Assets.cs).
using System;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            var file = Assets.Files(path, false).FirstOrDefault();
            if (file != null) return Assets.FromFile(file, systemTypeInstance);
            return Assets.Placeholder(path, systemTypeInstance);
        }
        public static T[] LoadAll<T>(string path) where T : Object { return Assets.Files(path, true).Select(f => Assets.FromFile(f, typeof(T))).OfType<T>().ToArray(); }
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var r = new ResourceRequest { asset = Load(path, type) };
            r.Complete();
            return r;
        }
        public static AsyncOperation UnloadUnusedAssets()
        {
            var r = new AsyncOperation();
            r.Complete();
            return r;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}
