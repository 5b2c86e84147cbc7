// Stand-in for the Unity engine (UnityEngine): a plain headless replacement, not the engine.
// PlayerLoop advances these; realtimeSinceStartup is the simulated unscaled time, not the wall clock.
namespace UnityEngine
{
    public static class Time
    {
        private static float s_TimeScale = 1f;
        internal static double s_Time;
        internal static float s_DeltaTime;
        internal static double s_FixedTime;
        internal static bool s_InFixedStep;
        internal static double s_UnscaledTime;
        internal static float s_UnscaledDeltaTime;
        internal static int s_FrameCount;

        // Inside FixedUpdate (and the physics step) time and deltaTime are the fixed ones, as in Unity.
        public static float time { get { return (float)Now; } }
        public static float deltaTime { get { return s_InFixedStep ? fixedDeltaTime : s_DeltaTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get { return (float)s_FixedTime; } }
        public static float unscaledTime { get { return (float)s_UnscaledTime; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
        public static float realtimeSinceStartup { get { return (float)s_UnscaledTime; } }
        public static int frameCount { get { return s_FrameCount; } }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        internal static double Now { get { return s_InFixedStep ? s_FixedTime : s_Time; } }

        internal static void Reset()
        {
            s_TimeScale = 1f;
            s_Time = s_FixedTime = s_UnscaledTime = 0.0;
            s_DeltaTime = s_UnscaledDeltaTime = 0f;
            s_InFixedStep = false;
            s_FrameCount = 0;
            fixedDeltaTime = 0.02f;
        }
    }
}
