// Stand-in for Unity's engine: UnityEngine.Screen, a portrait phone screen of 720 × 1280 pixels (the game is laid out for 9:16).
namespace UnityEngine
{
    public static class Screen
    {
        /// <summary>Width in pixels.</summary>
        public static int width { get { return 720; } }
        /// <summary>Height in pixels.</summary>
        public static int height { get { return 1280; } }
        /// <summary>Seconds before the screen dims, or a SleepTimeout value.</summary>
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    /// <summary>Stand-in for Unity's SleepTimeout constants.</summary>
    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }
}
