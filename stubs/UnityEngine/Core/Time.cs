// Stand-in for the Unity engine: Time, on the player loop's fixed frame step.
namespace UnityEngine
{
    public static class Time
    {
        static float s_TimeScale = 1f;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Unsmoothed here, unlike Unity.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get; private set; }
        /// <summary>
        /// Same as the scaled fixedTime here; Unity's ignores timeScale.
        /// </summary>
        public static float fixedUnscaledTime { get { return fixedTime; } }
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        /// <summary>
        /// Frame-stepped here; Unity reads the real clock, even mid-frame.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float timeSinceLevelLoad { get { return time - s_LevelLoadTime; } }
        public static int frameCount { get; private set; }
        public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = Mathf.Max(0f, value); } }
        public static bool inFixedTimeStep { get; private set; }

        static float s_LevelLoadTime;
        static float s_SavedDelta;

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            unscaledTime += step;
            deltaTime = step * s_TimeScale;
            time += deltaTime;
        }
        internal static void BeginFixed() { inFixedTimeStep = true; s_SavedDelta = deltaTime; deltaTime = fixedDeltaTime; fixedTime += fixedDeltaTime; }
        internal static void EndFixed() { inFixedTimeStep = false; deltaTime = s_SavedDelta; }
        internal static void LevelLoaded() { s_LevelLoadTime = time; }
    }
}
