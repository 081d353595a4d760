// Stand-in for the Unity engine: Component and the component lookups.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject != null ? m_GameObject.m_Transform : null; } }
        public override string name { get { return m_GameObject != null ? m_GameObject.name : base.name; } set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; } }
        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
        public bool CompareTag(string tag) { return m_GameObject.CompareTag(tag); }

        static bool Live(Component c) { return !c.m_Destroyed; }

        public T GetComponent<T>() { var c = GetComponent(typeof(T)); return c == null ? default(T) : (T)(object)c; }
        public Component GetComponent(Type type) { return m_GameObject.m_Components.FirstOrDefault(c => Live(c) && type.IsInstanceOfType(c)) ?? Placeholder(type); }

        // A placeholder object stands for a missing prefab part: the component it would have had is made on demand.
        Component Placeholder(Type type)
        {
            if (!m_GameObject.m_IsPlaceholder || type.IsAbstract || type.IsInterface || !typeof(Component).IsAssignableFrom(type)) return null;
            var c = m_GameObject.AddComponent(type);
            StandIn.Assets.MadeOnDemand(c);
            return c;
        }
        public Component GetComponent(string type) { return m_GameObject.m_Components.FirstOrDefault(c => Live(c) && c.GetType().Name == type); }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() { return m_GameObject.m_Components.Where(c => Live(c) && c is T).Cast<T>().ToArray(); }
        public Component[] GetComponents(Type type) { return m_GameObject.m_Components.Where(c => Live(c) && type.IsInstanceOfType(c)).ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { var c = GetComponentInChildren(typeof(T), includeInactive); return c == null ? default(T) : (T)(object)c; }
        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            foreach (var t in transform.SelfAndDescendants(includeInactive))
            {
                var c = t.m_GameObject.m_Components.FirstOrDefault(x => Live(x) && type.IsInstanceOfType(x));
                if (c != null) return c;
            }
            return Placeholder(type);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { result.Clear(); result.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public void GetComponentsInChildren<T>(List<T> result) { GetComponentsInChildren(false, result); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            return transform.SelfAndDescendants(includeInactive).SelectMany(t => t.GetComponents(type)).ToArray();
        }
        /// <summary>
        /// Inactive objects are searched too, whereas Unity's form without includeInactive returns
        /// only components on active objects.
        /// </summary>
        public T GetComponentInParent<T>() { var c = GetComponentInParent(typeof(T)); return c == null ? default(T) : (T)(object)c; }
        public Component GetComponentInParent(Type type)
        {
            for (var t = transform; t != null; t = t.m_Parent)
            {
                var c = t.m_GameObject.m_Components.FirstOrDefault(x => Live(x) && type.IsInstanceOfType(x));
                if (c != null) return c;
            }
            return null;
        }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (var t = transform; t != null; t = t.m_Parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.GetComponents<T>());
            return list.ToArray();
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_GameObject.SendMessage(methodName, value, options); }
        public void SendMessage(string methodName, SendMessageOptions options) { m_GameObject.SendMessage(methodName, null, options); }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_GameObject.SendMessageUpwards(methodName, value, options); }
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_GameObject.BroadcastMessage(methodName, parameter, options); }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            // Destroying a Transform here destroys its whole object, whereas Unity refuses to
            // destroy a Transform and logs an error.
            if (this is Transform) { m_GameObject.DestroyNow(); return; }
            StandIn.Lifecycle.Destroyed(this);
            m_GameObject.m_Components.Remove(this);
            m_Destroyed = true;
        }
    }
}
