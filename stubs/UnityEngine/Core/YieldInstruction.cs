// Stand-in for Unity's engine (UnityEngine.YieldInstruction): base of what a coroutine may yield to wait.
namespace UnityEngine
{
    /// <summary>Base class of the engine's wait instructions.</summary>
    public class YieldInstruction
    {
    }
}
