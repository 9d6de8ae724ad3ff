// Stand-in for UnityEngine.Time (Unity engine): simulated clock advanced by EngineLoop.Frame (1/60 s per frame times timeScale).

namespace UnityEngine
{
    public static class Time
    {
        internal const float FrameSeconds = 1f / 60f;

        internal static double s_Time;
        internal static double s_UnscaledTime;
        internal static int s_FrameCount;
        private static float s_DeltaTime = FrameSeconds;
        private static float s_UnscaledDeltaTime = FrameSeconds;
        private static float s_TimeScale = 1f;

        public static float time { get { return (float)s_Time; } }

        public static float deltaTime { get { return s_DeltaTime; } }

        public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }

        public static int frameCount { get { return s_FrameCount; } }

        // Simulated too: the unscaled clock of the frame loop, not the wall clock.
        public static float realtimeSinceStartup { get { return (float)s_UnscaledTime; } }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set
            {
                if (value < 0f)
                {
                    Debug.LogError("Time.timeScale is out of range. The value must be non-negative.");
                    return;
                }
                s_TimeScale = value;
            }
        }

        internal static void BeginFrame()
        {
            s_FrameCount++;
            s_UnscaledDeltaTime = FrameSeconds;
            s_DeltaTime = FrameSeconds * s_TimeScale;
            s_UnscaledTime += FrameSeconds;
            s_Time += s_DeltaTime;
        }

        internal static void ResetClock()
        {
            s_Time = 0;
            s_UnscaledTime = 0;
            s_FrameCount = 0;
            s_DeltaTime = FrameSeconds;
            s_UnscaledDeltaTime = FrameSeconds;
            s_TimeScale = 1f;
        }
    }
}
