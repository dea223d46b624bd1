// Stand-in for Unity's engine: UnityEngine.AudioClip, a sound asset known by name and length (no samples).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        [SerializeField] private float m_length;

        /// <summary>Length in seconds (0 for a blank placeholder).</summary>
        public float length { get { return m_length; } }
    }
}
