// Stand-in for Unity's engine: UnityEngine.AnimationClip, known by name and length (no curves).
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        [SerializeField] private float m_length;

        /// <summary>Length in seconds (0 for a blank placeholder).</summary>
        public float length { get { return m_length; } }
    }
}
