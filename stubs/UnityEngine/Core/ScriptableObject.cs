// Stand-in for the Unity engine: ScriptableObject, a data asset.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            // Unity leaves the name empty.
            so.name = type.Name;
            StandIn.Lifecycle.CallOn(so, "Awake");
            StandIn.Lifecycle.CallOn(so, "OnEnable");
            return so;
        }
    }
}
