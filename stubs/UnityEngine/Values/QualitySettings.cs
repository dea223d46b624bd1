// Stand-in for Unity's engine: UnityEngine.QualitySettings, the current quality level as state.
namespace UnityEngine
{
    public static class QualitySettings
    {
        private static int s_level;

        public static int GetQualityLevel() { return s_level; }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_level = index; }
    }
}
