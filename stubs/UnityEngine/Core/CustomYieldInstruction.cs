// Stand-in for Unity's engine (UnityEngine.CustomYieldInstruction): a coroutine waits while keepWaiting is true.
using System.Collections;

namespace UnityEngine
{
    /// <summary>Base of a wait instruction: the coroutine resumes once keepWaiting is false (checked each frame).</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        /// <summary>True while the coroutine should stay suspended.</summary>
        public abstract bool keepWaiting { get; }
        /// <summary>Always null.</summary>
        public object Current { get { return null; } }
        /// <summary>Returns keepWaiting.</summary>
        public bool MoveNext() { return keepWaiting; }
        /// <summary>Does nothing.</summary>
        public virtual void Reset() { }
    }
}
