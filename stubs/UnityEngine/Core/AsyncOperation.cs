// Stand-in for Unity's engine (UnityEngine.AsyncOperation): progress of a scene load or unload.
namespace UnityEngine
{
    /// <summary>An asynchronous operation a coroutine can yield on; done when isDone.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal float m_progress;
        internal bool m_isDone;

        /// <summary>Progress from 0 to 1 (a scene load stops at 0.9 while allowSceneActivation is false).</summary>
        public float progress { get { return m_progress; } }
        /// <summary>Has the operation finished?</summary>
        public bool isDone { get { return m_isDone; } }
        /// <summary>When false, a loaded scene waits at 0.9 before being activated.</summary>
        public bool allowSceneActivation { get; set; } = true;

        internal void Finish() { m_progress = 1f; m_isDone = true; }
    }
}
