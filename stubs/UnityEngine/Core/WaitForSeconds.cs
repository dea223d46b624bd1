// Stand-in for Unity's engine (UnityEngine.WaitForSeconds): a coroutine waits this many seconds of scaled time.
namespace UnityEngine
{
    /// <summary>Suspends a coroutine for the given seconds of scaled time.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        /// <summary>Waits seconds of scaled time.</summary>
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }
}
