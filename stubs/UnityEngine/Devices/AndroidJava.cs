// Stand-in for the Unity engine: AndroidJavaClass and AndroidJavaObject. There is no Java here: each class
// the code names answers as a device that is absent. A member's answer comes from a store keyed
// "java.class.Name.member" (the class the code named, which the objects it hands out keep); an unset value
// member answers its type's default (false, 0, null) and an unset object member answers an object of the
// same class, so calls chain. The start's typed commands set answers through AndroidJava.Set.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal readonly string m_Class;
        public AndroidJavaObject(string className, params object[] args) { m_Class = className; }

        internal T Answer<T>(string member)
        {
            object v;
            if (!StandIn.AndroidJava.s_Values.TryGetValue(m_Class + "." + member, out v))
                return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(m_Class) : default(T);
            return v == null ? default(T) : v is T ? (T)v : (T)Convert.ChangeType(v, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
        }

        // A call with no answer is logged, as the device would be seen doing it.
        public void Call(string methodName, params object[] args) { Debug.Log("[AndroidJava] " + m_Class + "." + methodName + "(" + string.Join(", ", args) + ")"); }
        public T Call<T>(string methodName, params object[] args) { return Answer<T>(methodName); }
        public void CallStatic(string methodName, params object[] args) { Call(methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(methodName); }
        public T GetStatic<T>(string fieldName) { return Answer<T>(fieldName); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.StandIn
{
    public static class AndroidJava
    {
        // No other app is installed; the phone's location providers are on (a fix comes from the `location` command).
        internal static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>
        {
            { "com.unity3d.player.UnityPlayer.getLaunchIntentForPackage", null },
            { "com.unity3d.player.UnityPlayer.isProviderEnabled", true },
        };

        // Sets the answer of a member, e.g. Set("com.example.StepCounter._getStepsJNI", 1200).
        public static void Set(string key, object value) { s_Values[key] = value; }
    }
}
