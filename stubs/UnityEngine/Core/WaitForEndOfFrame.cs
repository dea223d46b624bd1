// Stand-in for Unity's engine (UnityEngine.WaitForEndOfFrame): a coroutine waits until the end of the frame.
namespace UnityEngine
{
    /// <summary>Resumes the coroutine at the end of the frame, after LateUpdate.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
