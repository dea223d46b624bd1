// Stand-in for Unity's engine: UnityEngine.Animation (legacy), play state per clip advanced in game time; a clip's curves (AnimationClip.SetCurve) move the transforms each frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animation : Behaviour
    {
        /// <summary>The default clip.</summary>
        public AnimationClip clip;
        [SerializeField] private AnimationClip[] m_Animations = new AnimationClip[0];

        private readonly Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
        private float m_lastTime = -1f;

        /// <summary>The state of the named clip; a clip not in the list stands as a blank (zero-length) clip of that name.</summary>
        public AnimationState this[string name] { get { Advance(); return State(name); } }

        private AnimationState State(string name)
        {
            AnimationState s;
            if (!m_states.TryGetValue(name, out s))
            {
                AnimationClip c = clip != null && clip.name == name ? clip : System.Array.Find(m_Animations, a => a != null && a.name == name);
                if (c == null) c = new AnimationClip { name = name };
                s = new AnimationState { m_clip = c };
                m_states[name] = s;
            }
            return s;
        }

        // Moves the playing states on by the game time since the last look; a clip that is not looping stops at its end.
        private void Advance()
        {
            float now = Time.time, dt = m_lastTime < 0f ? 0f : now - m_lastTime;
            m_lastTime = now;
            foreach (AnimationState s in m_states.Values)
            {
                if (!s.m_playing) continue;
                s.time += dt * s.speed;
                s.m_clip.Sample(transform, Mathf.Clamp(s.time, 0f, s.m_clip.length));
                if (s.time >= s.m_clip.length || s.time < 0f) { s.m_playing = false; s.time = 0f; }
            }
        }

        // The playing clips move what they animate each frame.
        private void Update() { Advance(); }

        /// <summary>The clip of that name.</summary>
        public AnimationClip GetClip(string name) { return State(name).m_clip; }

        /// <summary>Plays the default clip.</summary>
        public bool Play() { return clip != null && Play(clip.name); }

        /// <summary>Plays the named clip from its current time, stopping the others.</summary>
        public bool Play(string name)
        {
            Advance();
            foreach (AnimationState o in m_states.Values) if (o.m_playing) { o.m_playing = false; }
            AnimationState s = State(name);
            s.m_playing = s.m_clip.length > 0f;
            return true;
        }

        /// <summary>Whether the named clip is playing.</summary>
        public bool IsPlaying(string name) { Advance(); AnimationState s; return m_states.TryGetValue(name, out s) && s.m_playing; }

        /// <summary>Stops every clip and rewinds it.</summary>
        public void Stop() { Advance(); foreach (AnimationState s in m_states.Values) { s.m_playing = false; s.time = 0f; } }

        /// <summary>Rewinds the named clip.</summary>
        public void Rewind(string name) { Advance(); State(name).time = 0f; }
    }
}
