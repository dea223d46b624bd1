// Stand-in for Unity's engine: UnityEngine.ParticleSystem, play state only (no particles are simulated).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [SerializeField] private float m_duration = 5f;
        [SerializeField] private int m_maxParticles = 1000;
        private bool m_playing;
        private bool m_paused;

        /// <summary>Seed of the particle randomness.</summary>
        public uint randomSeed { get; set; }
        /// <summary>Whether a new seed is drawn on each Play.</summary>
        public bool useAutoRandomSeed { get; set; } = true;
        /// <summary>Delay before emission starts, in seconds.</summary>
        public float startDelay { get; set; }

        /// <summary>The main module (duration).</summary>
        public MainModule main { get { return new MainModule(this); } }

        /// <summary>Starts or resumes the system, and with withChildren the systems below it.</summary>
        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem p in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this })
            {
                p.m_playing = true; p.m_paused = false;
                if (p.useAutoRandomSeed) p.randomSeed = (uint)Random.Range(0, int.MaxValue);
            }
        }
        /// <summary>Stops emitting, here and in the systems below.</summary>
        public void Stop() { foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) { p.m_playing = false; p.m_paused = false; } }
        /// <summary>Pauses the system.</summary>
        public void Pause() { if (m_playing) m_paused = true; }
        /// <summary>Removes the live particles (there are none to keep here).</summary>
        public void Clear() { }

        /// <summary>Stand-in for Unity's ParticleSystem.MainModule: the main settings of a system.</summary>
        public struct MainModule
        {
            private readonly ParticleSystem m_system;
            internal MainModule(ParticleSystem system) { m_system = system; }

            /// <summary>Length of one cycle of the system, in seconds.</summary>
            public float duration { get { return m_system.m_duration; } set { m_system.m_duration = value; } }
            /// <summary>The most particles the system keeps alive at once.</summary>
            public int maxParticles { get { return m_system.m_maxParticles; } set { m_system.m_maxParticles = value; } }
        }
    }
}
