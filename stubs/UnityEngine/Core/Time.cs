// Stand-in for Unity's engine (UnityEngine.Time): the clock of the headless player, fixed frames of 1/30 s.
namespace UnityEngine
{
    /// <summary>Frame time: every frame of the headless player lasts 1/30 s of unscaled time.</summary>
    public static class Time
    {
        /// <summary>Length of one frame in unscaled seconds.</summary>
        internal const float FrameLength = 1f / 30f;
        static float s_time, s_unscaledTime, s_timeScale = 1f, s_fixedDeltaTime = 0.02f;
        static int s_frameCount;
        internal static bool s_inFixedUpdate;

        /// <summary>Scaled seconds since the previous frame (fixedDeltaTime inside FixedUpdate).</summary>
        public static float deltaTime { get { return s_inFixedUpdate ? s_fixedDeltaTime : FrameLength * s_timeScale; } }
        /// <summary>Unscaled seconds since the previous frame.</summary>
        public static float unscaledDeltaTime { get { return FrameLength; } }
        /// <summary>Scaled seconds since the start.</summary>
        public static float time { get { return s_time; } }
        /// <summary>Unscaled seconds since the start.</summary>
        public static float unscaledTime { get { return s_unscaledTime; } }
        /// <summary>Speed of scaled time (0 pauses it).</summary>
        public static float timeScale { get { return s_timeScale; } set { s_timeScale = value < 0f ? 0f : value; } }
        /// <summary>Interval of FixedUpdate in scaled seconds.</summary>
        public static float fixedDeltaTime { get { return s_fixedDeltaTime; } set { s_fixedDeltaTime = value; } }
        /// <summary>Number of frames begun.</summary>
        public static int frameCount { get { return s_frameCount; } }

        internal static void BeginFrame()
        {
            s_frameCount++;
            s_unscaledTime += FrameLength;
            s_time += FrameLength * s_timeScale;
        }
        internal static void Reset()
        {
            s_time = s_unscaledTime = 0f;
            s_timeScale = 1f; s_fixedDeltaTime = 0.02f; s_frameCount = 0; s_inFixedUpdate = false;
        }
    }
}
