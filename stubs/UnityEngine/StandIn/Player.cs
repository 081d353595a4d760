// Stand-in for the Unity engine: the player loop that runs frames on a fixed step.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.StandIn
{
    public static class Player
    {
        // Seconds a frame lasts (setting UNITY_FRAME_STEP, default 0.02).
        public static readonly float FrameStep = ParseStep(Environment.GetEnvironmentVariable("UNITY_FRAME_STEP"));
        // Setting UNITY_WALL_CLOCK=1: frames run at the wall clock's pace, so that code reading the device's clock
        // (DateTime.UtcNow) sees as much time pass as the engine's clock.
        static readonly bool s_WallClock = Environment.GetEnvironmentVariable("UNITY_WALL_CLOCK") == "1";
        static readonly System.Diagnostics.Stopwatch s_Clock = System.Diagnostics.Stopwatch.StartNew();
        internal static int CurrentSceneHandle;
        // The scene loaded last, set by the scene manager and printed by `show`.
        public static string ActiveSceneName { get; internal set; } = "";
        public static bool QuitRequested { get; internal set; }

        // Hooks for the parts of the engine that act at fixed points of a frame.
        public static event Action BeforeUpdate;
        public static event Action AfterFixedUpdate;
        public static event Action EndOfFrame;

        struct PendingDestroy { public Object obj; public float time; }
        static readonly List<PendingDestroy> s_Destroy = new List<PendingDestroy>();

        static float ParseStep(string s)
        {
            float f;
            return float.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out f) && f > 0 ? f : 0.02f;
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            s_Destroy.Add(new PendingDestroy { obj = obj, time = Time.time + Mathf.Max(0f, t) });
        }

        public static void RunFrame()
        {
            Time.Advance(FrameStep);
            double ahead = s_WallClock ? Time.realtimeSinceStartup - s_Clock.Elapsed.TotalSeconds : 0;
            if (ahead > 0) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(ahead));
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.BeginFixed();
                foreach (var b in Lifecycle.Snapshot())
                {
                    var s = Lifecycle.State(b);
                    if (s.started && s.fixedUpdate != null && b.isActiveAndEnabled) Lifecycle.Run(s.fixedUpdate);
                }
                AfterFixedUpdate?.Invoke();
                Time.EndFixed();
            }
            RunStarts();
            BeforeUpdate?.Invoke();
            foreach (var b in Lifecycle.Snapshot())
            {
                var s = Lifecycle.State(b);
                if (s.started && s.update != null && !b.m_Destroyed && b.isActiveAndEnabled) Lifecycle.Run(s.update);
            }
            Scheduler.RunInvokes();
            Scheduler.ResumeCoroutines(false);
            RunStarts();
            foreach (var b in Lifecycle.Snapshot())
            {
                var s = Lifecycle.State(b);
                if (s.started && s.lateUpdate != null && !b.m_Destroyed && b.isActiveAndEnabled) Lifecycle.Run(s.lateUpdate);
            }
            Scheduler.ResumeCoroutines(true);
            EndOfFrame?.Invoke();
            FlushDestroys();
            PlayerPrefs.FlushIfDirty();
        }

        public static void RunSeconds(float seconds)
        {
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameStep));
            for (int i = 0; i < frames && !QuitRequested; i++) RunFrame();
        }

        // Start runs once, before the first Update of an enabled and active behaviour.
        static void RunStarts()
        {
            for (int pass = 0; pass < 8; pass++)
            {
                bool any = false;
                foreach (var b in Lifecycle.Snapshot())
                {
                    var s = Lifecycle.State(b);
                    if (s.started || b.m_Destroyed || !b.isActiveAndEnabled) continue;
                    s.started = true; any = true;
                    var m = Lifecycle.FindMethod(b.GetType(), "Start");
                    var r = m == null ? null : Lifecycle.Invoke(b, m, null) as System.Collections.IEnumerator;
                    if (r != null && !b.m_Destroyed) b.StartCoroutine(r);
                }
                if (!any) break;
            }
        }

        static void FlushDestroys()
        {
            var due = s_Destroy.Where(d => d.time <= Time.time).ToList();
            s_Destroy.RemoveAll(d => d.time <= Time.time);
            foreach (var d in due)
                if (!d.obj.m_Destroyed) d.obj.DestroyNow();
        }

        // A phone writes PlayerPrefs when the app goes to the background.
        public static void Pause(bool paused)
        {
            Lifecycle.SendToAll("OnApplicationPause", paused);
            if (paused) PlayerPrefs.Save();
        }
        public static void Quit()
        {
            Lifecycle.SendToAll("OnApplicationQuit");
            PlayerPrefs.Save();
            QuitRequested = true;
        }
    }
}
