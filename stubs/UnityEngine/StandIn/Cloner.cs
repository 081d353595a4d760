// Stand-in for the Unity engine: Instantiate, which copies a hierarchy and its serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine.StandIn
{
    internal static class Cloner
    {
        // Set by the asset stand-in: fills the reference fields of a placeholder prefab's copy.
        internal static Action<GameObject> FillPlaceholder;
        // Set by the asset stand-in: fills a component added to a placeholder object, before its Awake.
        internal static Action<Component> FillComponent;

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = (Object)FormatterServices.GetUninitializedObject(original.GetType());
                var map0 = new Dictionary<object, object>();
                CopyFields(original, copy, map0, true);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>();
            var rootCopy = CopyHierarchy(srcGo.transform, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map, false);
            rootCopy.name = srcGo.name + "(Clone)";
            var t = rootCopy.transform;
            if (position.HasValue)
            {
                if (parent != null) t.SetParentSilently(parent);
                t.position = position.Value; t.rotation = rotation.Value;
            }
            else if (parent != null)
            {
                var pos = srcGo.transform.position; var rot = srcGo.transform.rotation;
                t.SetParentSilently(parent);
                if (worldSpace) { t.position = pos; t.rotation = rot; }
            }
            if (srcGo.m_IsPlaceholder && FillPlaceholder != null)
                foreach (var g in map.Values.OfType<GameObject>()) FillPlaceholder(g);
            foreach (var b in map.Values.OfType<MonoBehaviour>()) Lifecycle.Register(b);
            if (rootCopy.activeInHierarchy) Lifecycle.Activate(rootCopy);
            return original is GameObject ? (Object)rootCopy : (Object)map[original];
        }

        static GameObject CopyHierarchy(Transform src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.gameObject.name);
            var s = src.gameObject;
            go.m_ActiveSelf = s.m_ActiveSelf;
            go.tag = s.tag; go.layer = s.layer;
            go.m_IsPlaceholder = s.m_IsPlaceholder;
            map[s] = go;
            if (src.GetType() != typeof(Transform)) go.AddComponent(src.GetType());
            var t = go.transform;
            map[src] = t;
            CopyFields(src, t, map, true);
            foreach (var c in s.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(nc);
                map[c] = nc;
            }
            foreach (var child in src.m_Children)
            {
                var cg = CopyHierarchy(child, map);
                cg.transform.m_Parent = t;
                t.m_Children.Add(cg.transform);
            }
            return go;
        }

        static bool EngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

        // Unity copies the serialized fields: public or [SerializeField], and the engine's own state.
        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly && !EngineType(t)) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (EngineType(t) || f.IsPublic || f.IsDefined(typeof(SerializeField), true)) yield return f;
                }
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, bool all)
        {
            foreach (var f in SerializedFields(src.GetType()))
            {
                // A copy that already holds an event keeps it and gets none of the original's
                // listeners. A copy that holds null gets the original's own event object, so
                // listeners added later to either one show on both. Unity instead gives the clone
                // its own event with the original's persistent listeners.
                if (typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType) && f.GetValue(dst) != null) continue;
                f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            var o = v as Object;
            if (o != null) { object m; return map.TryGetValue(o, out m) ? m : v; }
            var type = v.GetType();
            if (type.IsPrimitive || type.IsEnum || v is string || depth > 6) return v;
            var arr = v as Array;
            if (arr != null)
            {
                var na = Array.CreateInstance(type.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(type);
                foreach (var e in (IList)v) nl.Add(CopyValue(e, map, depth + 1));
                return nl;
            }
            if (type.IsValueType && (EngineType(type) || type.Assembly == typeof(object).Assembly)) return v;
            if (type.IsValueType || type.IsDefined(typeof(SerializableAttribute), false) && !EngineType(type) && !(v is Events.UnityEventBase))
            {
                var copy = type.IsValueType ? MemberwiseCopy(v) : Activator.CreateInstance(type, true);
                foreach (var f in SerializedFields(type))
                    f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
                return copy;
            }
            // Other values, such as a Dictionary or an instance of a class without [Serializable],
            // come back as the same reference, so the clone shares them with the original. Unity
            // does not serialize these, so its clone never shares them.
            return v;
        }

        static object MemberwiseCopy(object boxed)
        {
            return typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(boxed, null);
        }
    }
}
