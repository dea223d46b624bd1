// Stand-in for Unity's engine (UnityEngine.ExecuteInEditMode): a script that also runs in the editor.
using System;

namespace UnityEngine
{
    /// <summary>Marks a script that runs in edit mode as well (no effect in the player).</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }
}
