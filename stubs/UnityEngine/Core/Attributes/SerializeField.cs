// Stand-in for Unity's engine (UnityEngine.SerializeField): a private field Unity serializes.
using System;

namespace UnityEngine
{
    /// <summary>Makes Unity serialize a private field (scene data, Instantiate, JsonUtility).</summary>
    public sealed class SerializeField : Attribute
    {
    }
}
