// Stand-in for Firebase Analytics and Firebase Messaging: analytics calls are logged (Debug.Log);
// no registration token or message ever arrives.
using System;
using System.Linq;
using UnityEngine;

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string name, value;
        /// <summary>
        /// Only the string-valued constructor; Firebase's Parameter also takes long and double
        /// values.
        /// </summary>
        public Parameter(string parameterName, string parameterValue) { name = parameterName; value = parameterValue; }
    }

    public static class FirebaseAnalytics
    {
        public static void SetAnalyticsCollectionEnabled(bool enabled) { Debug.Log("FirebaseAnalytics collection enabled: " + enabled); }
        public static void SetUserProperty(string name, string property) { Debug.Log("FirebaseAnalytics user property " + name + " = " + property); }
        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Debug.Log("FirebaseAnalytics event " + name + " " + string.Join(", ", parameters.Select(p => p.name + "=" + p.value).ToArray()));
        }
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessage { public string From { get; internal set; } }
    public class TokenReceivedEventArgs : EventArgs { public string Token { get; internal set; } }
    public class MessageReceivedEventArgs : EventArgs { public FirebaseMessage Message { get; internal set; } }

    public static class FirebaseMessaging
    {
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;
    }
}
