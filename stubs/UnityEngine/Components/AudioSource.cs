// Stand-in for Unity's engine: UnityEngine.AudioSource, play state only (no sound).
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        private bool m_playing;
        private bool m_paused;
        private float m_startTime;
        private float m_pausedAt;

        /// <summary>The clip to play.</summary>
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public float panStereo { get; set; }
        public float spatialBlend { get; set; }
        public bool loop { get; set; }

        /// <summary>True from Play until Stop or Pause, or until the clip's length has passed in game time (when it has a length and does not loop).</summary>
        public bool isPlaying
        {
            get
            {
                if (!m_playing || m_paused) return false;
                if (loop || clip == null || clip.length <= 0f) return true;
                return Time.time - m_startTime < clip.length;
            }
        }

        /// <summary>Starts the clip from the beginning, or resumes it after Pause.</summary>
        public void Play()
        {
            if (m_paused && m_playing) m_startTime += Time.time - m_pausedAt;
            else m_startTime = Time.time;
            m_playing = true; m_paused = false;
        }

        public void Stop() { m_playing = false; m_paused = false; }

        public void Pause() { if (m_playing && !m_paused) { m_paused = true; m_pausedAt = Time.time; } }
    }
}
