// Stand-in for Unity's engine (UnityEngine.HideInInspector): a serialized field the inspector does not show.
using System;

namespace UnityEngine
{
    /// <summary>Hides a serialized field from the inspector (it is still serialized).</summary>
    public sealed class HideInInspector : Attribute
    {
    }
}
