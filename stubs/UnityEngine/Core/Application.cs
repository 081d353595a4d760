// Stand-in for the Unity engine: Application, Screen and SystemInfo, read from settings (environment variables).
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    internal static class Settings
    {
        internal static string Get(string name, string fallback)
        {
            var v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? fallback : v;
        }
    }

    public static class Application
    {
        // Setting UNITY_DATA_PATH: the folder for the game's own files (default ./data).
        public static string persistentDataPath
        {
            get
            {
                var p = Path.GetFullPath(Settings.Get("UNITY_DATA_PATH", "data"));
                Directory.CreateDirectory(p);
                return p;
            }
        }
        // Setting UNITY_APP_VERSION: the app's version (default 1.0).
        public static string version { get { return Settings.Get("UNITY_APP_VERSION", "1.0"); } }
        public static string bundleIdentifier { get { return Settings.Get("UNITY_BUNDLE_ID", "com.example.game"); } }
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isPlaying { get { return true; } }
        // Reachable when the hosts the code names are mapped to this machine (UNITY_HOST_MAP).
        public static NetworkReachability internetReachability
        {
            get { return Settings.Get("UNITY_HOST_MAP", "") == "" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; }
        }
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
        public static void Quit() { StandIn.Player.Quit(); }
    }

    public static class Screen
    {
        // Setting UNITY_SCREEN: the screen's size in pixels, WIDTHxHEIGHT (default 720x1280, portrait).
        static readonly int[] s_Size = Array.ConvertAll(Settings.Get("UNITY_SCREEN", "720x1280").Split('x'), int.Parse);
        public static int width { get { return s_Size[0]; } }
        public static int height { get { return s_Size[1]; } }
        public static bool fullScreen { get; set; } = true;
        public static ScreenOrientation orientation { get; set; } = s_Size[0] > s_Size[1] ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
    }

    public static class SystemInfo
    {
        // Setting UNITY_DEVICE_ID: the device's unique identifier.
        public static string deviceUniqueIdentifier { get { return Settings.Get("UNITY_DEVICE_ID", "standin-device-0001"); } }
        // Setting UNITY_GYROSCOPE=1 reports a gyroscope.
        public static bool supportsGyroscope { get { return Settings.Get("UNITY_GYROSCOPE", "0") == "1"; } }
    }
}
