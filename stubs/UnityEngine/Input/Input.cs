// Stand-in for the Unity engine: Input. Touches come from the typed commands (fingers pressed, moved and
// released between frames); the mouse follows the first finger; the device sensors report what a command set.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        sealed class Finger { public int id; public Vector2 pos, reported; public bool began, up, done; }
        static readonly List<Finger> s_Fingers = new List<Finger>();
        static Touch[] s_Touches = new Touch[0];
        static Vector3 s_Mouse;

        static Input()
        {
            // One hook per frame: the input state first, then the canvases, then the event system's pointers.
            Player.BeforeUpdate += () =>
            {
                Step();
                Canvas.SyncRoots();
                EventSystems.PointerInput.Process();
                LocationService.Step();
            };
        }
        internal static void Ensure() { }

        internal static void Press(int id, Vector2 pos) { s_Fingers.RemoveAll(f => f.id == id); s_Fingers.Add(new Finger { id = id, pos = pos, reported = pos, began = true }); }
        internal static void MoveTo(int id, Vector2 pos) { foreach (var f in s_Fingers) if (f.id == id) f.pos = pos; }
        internal static void Release(int id) { foreach (var f in s_Fingers) if (f.id == id) f.up = true; }

        // The touches of this frame: Began in the frame of the press, Ended in the frame after the release.
        static void Step()
        {
            s_Fingers.RemoveAll(f => f.done);
            var list = new List<Touch>();
            foreach (var f in s_Fingers)
            {
                var phase = f.began ? TouchPhase.Began : f.up ? TouchPhase.Ended : f.pos != f.reported ? TouchPhase.Moved : TouchPhase.Stationary;
                list.Add(new Touch { fingerId = f.id, position = f.pos, phase = phase });
                f.reported = f.pos; f.began = false; f.done = phase == TouchPhase.Ended;
            }
            s_Touches = multiTouchEnabled ? list.ToArray() : list.Take(1).ToArray();
            if (s_Touches.Length > 0) s_Mouse = s_Touches[0].position;
        }

        public static bool touchSupported { get { return true; } }
        public static bool multiTouchEnabled { get; set; } = true;
        public static int touchCount { get { return s_Touches.Length; } }
        public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }

        // The mouse is the first finger, as on a phone (left button only).
        public static Vector3 mousePosition { get { return s_Mouse; } }
        static bool Phase(int button, Func<TouchPhase, bool> test) { return button == 0 && s_Touches.Length > 0 && test(s_Touches[0].phase); }
        public static bool GetMouseButton(int button) { return Phase(button, p => p != TouchPhase.Ended && p != TouchPhase.Canceled); }
        public static bool GetMouseButtonDown(int button) { return Phase(button, p => p == TouchPhase.Began); }
        public static bool GetMouseButtonUp(int button) { return Phase(button, p => p == TouchPhase.Ended); }

        // A phone held upright and still.
        public static Vector3 acceleration { get { return new Vector3(0f, -1f, 0f); } }
        public static Gyroscope gyro { get; } = new Gyroscope();
        public static Compass compass { get; } = new Compass();
        public static LocationService location { get; } = new LocationService();
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        // Set by the typed command `gyro X Y Z W`.
        public Quaternion attitude { get; internal set; } = Quaternion.identity;
        public Vector3 gravity { get { return Quaternion.Inverse(attitude) * new Vector3(0f, 0f, -1f); } }
    }

    public class Compass
    {
        public bool enabled { get; set; }
    }

    public enum LocationServiceStatus { Stopped = 0, Initializing = 1, Running = 2, Failed = 3 }

    public struct LocationInfo
    {
        public float latitude { get; internal set; }
        public float longitude { get; internal set; }
        public float altitude { get; internal set; }
        public float horizontalAccuracy { get; internal set; }
        public float verticalAccuracy { get; internal set; }
        public double timestamp { get; internal set; }
    }

    // Runs once the typed command `location LAT LON` has given a fix; until then it stays Initializing.
    public class LocationService
    {
        static LocationInfo? s_Fix;
        public LocationServiceStatus status { get; private set; }
        public LocationInfo lastData { get { return s_Fix ?? default(LocationInfo); } }
        public void Start(float desiredAccuracyInMeters, float updateDistanceInMeters) { if (status == LocationServiceStatus.Stopped) status = LocationServiceStatus.Initializing; }
        public void Stop() { status = LocationServiceStatus.Stopped; }

        internal static void SetFix(float lat, float lon)
        {
            s_Fix = new LocationInfo { latitude = lat, longitude = lon, horizontalAccuracy = 5f, verticalAccuracy = 5f, timestamp = (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds };
        }
        internal static void Step()
        {
            var l = Input.location;
            if (l.status == LocationServiceStatus.Initializing && s_Fix.HasValue) l.status = LocationServiceStatus.Running;
        }
    }
}
