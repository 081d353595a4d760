// Stand-in for the Unity engine: GameObject, with its components, hierarchy activity, tags and layers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed partial class GameObject : Object
    {
        internal static readonly List<GameObject> s_All = new List<GameObject>();

        [NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
        [NonSerialized] internal Transform m_Transform;
        [NonSerialized] internal bool m_ActiveSelf = true;
        [NonSerialized] internal bool m_DontDestroyOnLoad;
        // Placeholder objects stand for missing prefabs: Find on them makes a missing child path.
        [NonSerialized] internal bool m_IsPlaceholder;
        [NonSerialized] internal int m_Scene;
        // Assets (prefabs) are not in the scene: never active, found or updated.
        [NonSerialized] internal bool m_IsAsset;

        internal static GameObject NewAsset(string name)
        {
            var go = new GameObject(name);
            s_All.Remove(go);
            go.m_IsAsset = true;
            return go;
        }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_Scene = Player.CurrentSceneHandle;
            s_All.Add(this);
            m_Transform = new Transform();
            Attach(m_Transform);
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any integer is accepted here, whereas Unity allows only layers 0 to 31 and reports an
        /// error otherwise.
        /// </summary>
        public int layer { get; set; }
        string m_Tag = "Untagged";
        /// <summary>
        /// Any string is stored and compared as is, whereas Unity raises an error for a tag that is
        /// not in its tag list, both here and in CompareTag and the tag searches.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = value; } }
        public bool CompareTag(string t) { return m_Tag == t; }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed) return false;
                for (var t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf || t.m_GameObject.m_IsAsset) return false;
                return true;
            }
        }
        public bool isStatic { get; set; }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool wasActive = activeInHierarchy;
            if (!value)
            {
                if (wasActive) Lifecycle.Deactivate(this);
                m_ActiveSelf = false;
            }
            else
            {
                m_ActiveSelf = true;
                if (activeInHierarchy) Lifecycle.Activate(this);
            }
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType.IsInstanceOfType(m_Transform)) return m_Transform;
                var nt = (Transform)Activator.CreateInstance(componentType, true);
                nt.CopyFrom(m_Transform);
                int i = m_Components.IndexOf(m_Transform);
                nt.m_GameObject = this;
                m_Components[i] = nt;
                foreach (var ch in m_Transform.m_Children) ch.m_Parent = nt;
                if (m_Transform.m_Parent != null)
                {
                    var sib = m_Transform.m_Parent.m_Children;
                    sib[sib.IndexOf(m_Transform)] = nt;
                }
                m_Transform = nt;
                return nt;
            }
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && GetComponent(req) == null && !req.IsAbstract) AddComponent(req);
            var c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            if (m_IsPlaceholder) Cloner.FillComponent?.Invoke(c);
            Lifecycle.Added(c);
            return c;
        }

        public T GetComponent<T>() { return m_Transform.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_Transform.GetComponent(type); }
        public Component GetComponent(string type) { return m_Transform.GetComponent(type); }
        public T[] GetComponents<T>() { return m_Transform.GetComponents<T>(); }
        public Component[] GetComponents(Type type) { return m_Transform.GetComponents(type); }
        public T GetComponentInChildren<T>() { return m_Transform.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_Transform.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type type) { return m_Transform.GetComponentInChildren(type); }
        public T[] GetComponentsInChildren<T>() { return m_Transform.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_Transform.GetComponentsInChildren<T>(includeInactive); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return m_Transform.GetComponentsInChildren(type, includeInactive); }
        public T GetComponentInParent<T>() { return m_Transform.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return m_Transform.GetComponentsInParent<T>(includeInactive); }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { Messages.Send(this, methodName, value, options); }
        public void SendMessage(string methodName, SendMessageOptions options) { Messages.Send(this, methodName, null, options); }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            for (var t = m_Transform; t != null; t = t.m_Parent) Messages.Send(t.m_GameObject, methodName, value, SendMessageOptions.DontRequireReceiver);
        }
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (var t in m_Transform.SelfAndDescendants(false)) Messages.Send(t.m_GameObject, methodName, parameter, SendMessageOptions.DontRequireReceiver);
        }

        // Finds an active object by name or by path ("A/B", "/Root/Child").
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.Contains("/"))
            {
                var parts = name.TrimStart('/');
                int slash = parts.IndexOf('/');
                string rootName = slash < 0 ? parts : parts.Substring(0, slash);
                foreach (var go in s_All.ToArray())
                {
                    if (go.m_Destroyed || go.m_Transform.m_Parent != null || go.name != rootName) continue;
                    var t = slash < 0 ? go.m_Transform : go.m_Transform.FindExisting(parts.Substring(slash + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                if (name.StartsWith("/")) return null;
                foreach (var go in s_All.ToArray())
                {
                    if (go.m_Destroyed || !go.activeInHierarchy) continue;
                    var t = go.m_Transform.FindExisting(name);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return s_All.FirstOrDefault(g => !g.m_Destroyed && g.name == name && g.activeInHierarchy);
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject FindGameObjectWithTag(string tag) { return s_All.FirstOrDefault(g => !g.m_Destroyed && g.m_Tag == tag && g.activeInHierarchy); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return s_All.Where(g => !g.m_Destroyed && g.m_Tag == tag && g.activeInHierarchy).ToArray(); }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            if (activeInHierarchy) Lifecycle.Deactivate(this);
            // The object's OnDestroy runs while its children are still there, as in Unity.
            foreach (var c in m_Components.ToArray()) Lifecycle.Destroyed(c);
            foreach (var ch in m_Transform.m_Children.ToArray()) ch.m_GameObject.DestroyNow();
            if (m_Transform.m_Parent != null) m_Transform.m_Parent.m_Children.Remove(m_Transform);
            foreach (var c in m_Components) c.m_Destroyed = true;
            m_Transform.m_Parent = null;
            s_All.Remove(this);
            m_Destroyed = true;
        }
    }

}
