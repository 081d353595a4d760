// Stand-in for the Unity engine: the device's cameras and movie player. Plain: there is no camera until the
// start's typed commands add one through UnityEngine.StandIn.Devices.AddCamera, a playing camera has a new
// (blank) frame every frame, and a movie plays nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FullScreenMovieControlMode { Full = 0, Minimal = 1, CancelOnInput = 2, Hidden = 3 }
    public enum FullScreenMovieScalingMode { None = 0, AspectFit = 1, AspectFill = 2, Fill = 3 }

    public struct WebCamDevice
    {
        public string name { get; internal set; }
        public bool isFrontFacing { get; internal set; }
    }

    public sealed class WebCamTexture : Texture
    {
        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight) { name = deviceName; m_Width = requestedWidth; m_Height = requestedHeight; }
        public static WebCamDevice[] devices { get { return StandIn.Devices.Cameras.ToArray(); } }
        bool m_Playing;
        public bool didUpdateThisFrame { get { return m_Playing; } }
        public void Play() { m_Playing = true; }
        public void Pause() { m_Playing = false; }
        public void Stop() { m_Playing = false; }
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
    public static class Devices
    {
        internal static readonly List<WebCamDevice> Cameras = new List<WebCamDevice>();
        public static void AddCamera(string name, bool frontFacing) { Cameras.Add(new WebCamDevice { name = name, isFrontFacing = frontFacing }); }
    }
}
