// Stand-in for the Unity engine: the scene table and the scene loads. Scenes are not written: for each scene the
// table names its root objects and the components each carries, and nothing more. Setting UNITY_SCENE_TABLE names
// a table file, in build order:
//     # comment
//     [Boot]
//     App: McAppController, FensalixLibs, SEManager, BGMManager
//     EventSystem: UnityEngine.EventSystems.EventSystem
//     Main Camera #MainCamera: Camera
// A name may be followed by "#Tag" and "@Layer". A component is a type's short or full name, found over the loaded
// assemblies, "!" before it starts it disabled and JSON after it sets its values; indented lines below a root are its
// children (Assets.Build: the same syntax as the prefab table and bundle lines). A value may name another root of the
// scene, or a child by path. Root objects are placeholders, as prefabs are: their serialized reference fields that the
// table leaves empty get blank placeholders before Awake.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    public static class Scenes
    {
        internal sealed class Loaded { public string name; public int buildIndex; public bool loaded = true; }
        sealed class Pending { public string name; public LoadSceneMode mode; public AsyncOperation op; }
        sealed class SceneLoad : AsyncOperation { public override float progress { get { return isDone ? 1f : 0.9f; } } }

        static List<KeyValuePair<string, List<string>>> s_Table;
        internal static readonly Dictionary<int, Loaded> s_Loaded = new Dictionary<int, Loaded> { { 0, new Loaded { name = "", buildIndex = -1 } } };
        static readonly List<Pending> s_Pending = new List<Pending>();
        static int s_NextHandle;

        static Scenes() { Player.EndOfFrame += RunPending; }

        internal static List<KeyValuePair<string, List<string>>> Table
        {
            get
            {
                if (s_Table != null) return s_Table;
                s_Table = new List<KeyValuePair<string, List<string>>>();
                var file = Environment.GetEnvironmentVariable("UNITY_SCENE_TABLE");
                if (!string.IsNullOrEmpty(file)) LoadTable(file);
                return s_Table;
            }
        }

        // Adds the scenes of a table file (format above).
        public static void LoadTable(string path)
        {
            string scene = null;
            var roots = new List<string>();
            foreach (var raw in File.ReadAllLines(path).Concat(new[] { "[]" }))
            {
                var line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (char.IsWhiteSpace(raw[0]) && roots.Count > 0) { roots[roots.Count - 1] += "\n" + line; continue; }
                if (!line.StartsWith("[")) { roots.Add(line); continue; }
                if (scene != null) Register(scene, roots.ToArray());
                scene = line.Trim('[', ']').Trim();
                roots.Clear();
            }
        }

        // Adds (or replaces) a scene: each root is "Name" or "Name: Component, Component".
        public static void Register(string scene, params string[] roots)
        {
            Table.RemoveAll(e => e.Key == scene);
            Table.Add(new KeyValuePair<string, List<string>>(scene, roots.ToList()));
        }

        internal static string NameAt(int index) { return index >= 0 && index < Table.Count ? Table[index].Key : "#" + index; }

        internal static bool Queue(string name, LoadSceneMode mode, AsyncOperation op)
        {
            var key = Path.GetFileNameWithoutExtension(name ?? "");
            if (!Table.Any(e => e.Key == key))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return false;
            }
            s_Pending.Add(new Pending { name = key, mode = mode, op = op });
            return true;
        }

        internal static AsyncOperation NewOperation() { return new SceneLoad(); }

        static void RunPending()
        {
            while (s_Pending.Count > 0 && (s_Pending[0].op == null || s_Pending[0].op.allowSceneActivation))
            {
                var p = s_Pending[0];
                s_Pending.RemoveAt(0);
                Load(p.name, p.mode);
                if (p.op != null) p.op.Complete();
            }
        }

        static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var go in GameObject.s_All.ToArray())
                    if (go.transform.parent == null && !go.m_DontDestroyOnLoad && !go.m_Destroyed) go.DestroyNow();
                foreach (var h in s_Loaded.Where(p => p.Value.loaded).Select(p => p.Key).ToArray())
                {
                    s_Loaded[h].loaded = false;
                    SceneManager.RaiseUnloaded(new Scene(h));
                }
            }
            int handle = ++s_NextHandle, active = Player.CurrentSceneHandle;
            s_Loaded[handle] = new Loaded { name = name, buildIndex = Table.FindIndex(e => e.Key == name) };
            Player.CurrentSceneHandle = handle;
            var made = new List<GameObject>();
            var all = new List<GameObject>();
            var values = new List<KeyValuePair<Component, string>>();
            foreach (var root in Table.First(e => e.Key == name).Value)
            {
                string spec;
                int nl = root.IndexOf('\n');
                var go = Assets.Header(nl < 0 ? root : root.Substring(0, nl), n => new GameObject(n), out spec);
                go.m_ActiveSelf = false;
                Assets.Build(go, spec + (nl < 0 ? "" : root.Substring(nl)), all, values);
                made.Add(go);
            }
            Assets.Finish(all, values, p =>
            {
                int slash = p.IndexOf('/');
                var root = made.FirstOrDefault(g => g.name == (slash < 0 ? p : p.Substring(0, slash)));
                return root == null || slash < 0 ? root : root.transform.FindExisting(p.Substring(slash + 1))?.gameObject;
            });
            if (mode == LoadSceneMode.Single)
            {
                Player.ActiveSceneName = name;
                Time.LevelLoaded();
            }
            else Player.CurrentSceneHandle = active;
            // As in Unity, every object of the scene is active before the first Awake runs.
            foreach (var go in made) go.m_ActiveSelf = true;
            foreach (var go in made)
                if (!go.m_Destroyed) Lifecycle.Activate(go);
            SceneManager.RaiseLoaded(new Scene(handle), mode);
        }
    }
}
