// Stand-in for the Unity engine: the device sensors behind Input (location, gyroscope, compass), the
// cameras and the movie player. Plain: a device is absent (no location fix, no camera, a still gyroscope)
// until the start's typed commands set it through UnityEngine.StandIn.Devices.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum LocationServiceStatus { Stopped = 0, Initializing = 1, Running = 2, Failed = 3 }
    public enum FullScreenMovieControlMode { Full = 0, Minimal = 1, CancelOnInput = 2, Hidden = 3 }
    public enum FullScreenMovieScalingMode { None = 0, AspectFit = 1, AspectFill = 2, Fill = 3 }

    public struct LocationInfo
    {
        public float latitude { get; internal set; }
        public float longitude { get; internal set; }
        public float altitude { get; internal set; }
        public float horizontalAccuracy { get; internal set; }
        public float verticalAccuracy { get; internal set; }
        public double timestamp { get; internal set; }
    }

    // Start asks for a fix: one frame later the service runs if a location was set, else it fails.
    public sealed class LocationService
    {
        LocationServiceStatus m_Status;
        int m_StartFrame;
        public LocationServiceStatus status
        {
            get
            {
                if (m_Status == LocationServiceStatus.Initializing && Time.frameCount > m_StartFrame)
                    m_Status = StandIn.Devices.Location.HasValue ? LocationServiceStatus.Running : LocationServiceStatus.Failed;
                return m_Status;
            }
        }
        public LocationInfo lastData { get { return StandIn.Devices.Location ?? default(LocationInfo); } }
        public void Start(float desiredAccuracyInMeters, float updateDistanceInMeters) { m_Status = LocationServiceStatus.Initializing; m_StartFrame = Time.frameCount; }
        public void Stop() { m_Status = LocationServiceStatus.Stopped; }
    }

    public sealed class Gyroscope
    {
        public bool enabled { get; set; }
        public Quaternion attitude { get { return StandIn.Devices.GyroAttitude; } }
        public Vector3 gravity { get { return Quaternion.Inverse(StandIn.Devices.GyroAttitude) * new Vector3(0f, 0f, -1f); } }
    }

    public sealed class Compass
    {
        public bool enabled { get; set; }
    }

    public struct WebCamDevice
    {
        public string name { get; internal set; }
        public bool isFrontFacing { get; internal set; }
    }

    public sealed class WebCamTexture : Texture
    {
        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight) { name = deviceName; m_Width = requestedWidth; m_Height = requestedHeight; }
        public static WebCamDevice[] devices { get { return StandIn.Devices.Cameras.ToArray(); } }
        public void Play() { }
        public void Pause() { }
        public void Stop() { }
    }

    public static class Handheld
    {
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            Debug.Log("PlayFullScreenMovie: " + path);
            return true;
        }
    }
}

namespace UnityEngine.StandIn
{
    // The devices' state, which the start's typed commands set (e.g. `location LAT LON`).
    public static class Devices
    {
        internal static LocationInfo? Location;
        internal static Quaternion GyroAttitude = Quaternion.identity;
        internal static readonly List<WebCamDevice> Cameras = new List<WebCamDevice>();
        internal static readonly LocationService LocationService = new LocationService();
        internal static readonly Gyroscope Gyro = new Gyroscope();
        internal static readonly Compass Compass = new Compass();

        // A location also turns on the phone's location providers (NativeUtils.CheckLocationSettings asks them).
        public static void SetLocation(float latitude, float longitude, float altitude = 0f)
        {
            AndroidJava.Set("com.unity3d.player.UnityPlayer.isProviderEnabled", true);
            Location = new LocationInfo
            {
                latitude = latitude, longitude = longitude, altitude = altitude, horizontalAccuracy = 5f, verticalAccuracy = 5f,
                timestamp = (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds
            };
        }
        public static void SetGyroscope(Vector3 eulerAngles) { GyroAttitude = Quaternion.Euler(eulerAngles); }
        public static void AddCamera(string name, bool frontFacing) { Cameras.Add(new WebCamDevice { name = name, isFrontFacing = frontFacing }); }
    }
}
