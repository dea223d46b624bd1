// Stand-in for Unity's engine: UnityEngine.AnimationState, the play state of one clip of an Animation.
namespace UnityEngine
{
    public class AnimationState
    {
        internal AnimationClip m_clip;
        internal bool m_playing;

        /// <summary>Playback speed.</summary>
        public float speed { get; set; } = 1f;
        /// <summary>Time into the clip in seconds.</summary>
        public float time { get; set; }
    }
}
