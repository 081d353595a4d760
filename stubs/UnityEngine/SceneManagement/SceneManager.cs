// Stand-in for the Unity engine: SceneManager and Scene. Real: scenes come from the scene table
// (StandIn/Scenes.cs); LoadScene switches at the end of the frame, as in Unity.
using System;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }
        Scenes.Loaded Info { get { Scenes.Loaded l; return Scenes.s_Loaded.TryGetValue(m_Handle, out l) ? l : null; } }
        public string name { get { return Info != null ? Info.name : null; } }
        public int buildIndex { get { return Info != null ? Info.buildIndex : -1; } }
        public bool isLoaded { get { return Info != null && Info.loaded; } }
        public bool IsValid() { return Info != null; }
        /// <summary>
        /// Raises no error for a scene that is invalid or not loaded, unlike Unity, which throws an
        /// ArgumentException.
        /// </summary>
        public GameObject[] GetRootGameObjects()
        {
            var h = m_Handle;
            return GameObject.s_All.Where(g => g.m_Scene == h && g.transform.parent == null && !g.m_DontDestroyOnLoad && !g.m_Destroyed).ToArray();
        }
        public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
        public override bool Equals(object other) { return other is Scene && (Scene)other == this; }
        public override int GetHashCode() { return m_Handle; }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        // Each handler runs on its own; what one throws is logged, as the engine does.
        internal static void RaiseLoaded(Scene s, LoadSceneMode m)
        {
            foreach (var h in sceneLoaded?.GetInvocationList() ?? new Delegate[0])
                try { ((UnityAction<Scene, LoadSceneMode>)h)(s, m); } catch (Exception e) { Debug.LogException(e); }
        }
        internal static void RaiseUnloaded(Scene s) { sceneUnloaded?.Invoke(s); }

        public static Scene GetActiveScene() { return new Scene(Player.CurrentSceneHandle); }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Scenes.Queue(sceneName, mode, null); }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { Scenes.Queue(Scenes.NameAt(sceneBuildIndex), mode, null); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { var op = Scenes.NewOperation(); return Scenes.Queue(sceneName, mode, op) ? op : null; }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(Scenes.NameAt(sceneBuildIndex)); }
    }
}
