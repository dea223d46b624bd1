// Stand-in for Unity's engine: UnityEngine.ColorUtility, colour to HTML hex text.
namespace UnityEngine
{
    public static class ColorUtility
    {
        /// <summary>"RRGGBB" in upper-case hex, each channel rounded to 0..255.</summary>
        public static string ToHtmlStringRGB(Color c)
        {
            return Byte(c.r).ToString("X2") + Byte(c.g).ToString("X2") + Byte(c.b).ToString("X2");
        }

        private static int Byte(float f) { return Mathf.Clamp(Mathf.RoundToInt(f * 255f), 0, 255); }
    }
}
