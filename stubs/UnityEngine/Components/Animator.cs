// Stand-in for Unity's engine: UnityEngine.Animator, parameters, layers and the played state kept as state only
// (there is no controller data: no transitions run, a layer is made when first named, every state lasts one second).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private static readonly Dictionary<int, string> s_names = new Dictionary<int, string>();
        private static uint[] s_crc;

        private readonly Dictionary<int, float> m_floats = new Dictionary<int, float>();
        private readonly Dictionary<int, int> m_ints = new Dictionary<int, int>();
        private readonly Dictionary<int, bool> m_bools = new Dictionary<int, bool>();
        private readonly HashSet<int> m_triggers = new HashSet<int>();
        private readonly List<string> m_layers = new List<string>();
        private readonly Dictionary<int, AnimatorStateInfo> m_states = new Dictionary<int, AnimatorStateInfo>();
        private readonly Dictionary<int, float> m_weights = new Dictionary<int, float>();

        /// <summary>Playback speed of the states.</summary>
        public float speed { get; set; } = 1f;

        /// <summary>True while the animator is on an active object and enabled.</summary>
        public bool isInitialized { get { return isActiveAndEnabled; } }

        /// <summary>The CRC-32 of the name, as Unity hashes state and parameter names.</summary>
        public static int StringToHash(string name)
        {
            if (s_crc == null)
            {
                s_crc = new uint[256];
                for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; s_crc[n] = c; }
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? "")) crc = s_crc[(crc ^ b) & 0xFF] ^ (crc >> 8);
            int h = (int)(crc ^ 0xFFFFFFFFu);
            lock (s_names) s_names[h] = name;
            return h;
        }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id) { m_triggers.Add(id); }
        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id) { m_triggers.Remove(id); }
        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value) { m_bools[id] = value; }
        public bool GetBool(int id) { bool v; return m_bools.TryGetValue(id, out v) && v; }
        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
        public void SetInteger(int id, int value) { m_ints[id] = value; }
        public int GetInteger(int id) { int v; return m_ints.TryGetValue(id, out v) ? v : 0; }
        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public void SetFloat(int id, float value) { m_floats[id] = value; }

        /// <summary>Index of the named layer; a name not seen before gets the next index.</summary>
        public int GetLayerIndex(string layerName)
        {
            int i = m_layers.IndexOf(layerName);
            if (i < 0) { m_layers.Add(layerName); i = m_layers.Count - 1; }
            return i;
        }

        /// <summary>Sets the weight of a layer.</summary>
        public void SetLayerWeight(int layerIndex, float weight) { m_weights[layerIndex] = weight; }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(StringToHash(stateName), layer, normalizedTime); }

        /// <summary>Enters the state on the layer (the first when -1), at normalizedTime (from the start for a new state when not given).</summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (layer < 0) layer = 0;
            AnimatorStateInfo cur;
            bool same = m_states.TryGetValue(layer, out cur) && cur.m_played == stateNameHash;
            if (float.IsNegativeInfinity(normalizedTime)) { if (same) return; normalizedTime = 0f; }
            string name;
            lock (s_names) s_names.TryGetValue(stateNameHash, out name);
            string layerName = layer < m_layers.Count ? m_layers[layer] : (layer == 0 ? "Base Layer" : "Layer" + layer);
            AnimatorStateInfo s = new AnimatorStateInfo { m_played = stateNameHash, m_short = stateNameHash, m_full = stateNameHash, m_startNorm = normalizedTime, m_enterTime = Time.time, m_speed = speed };
            if (name != null)
            {
                s.m_short = StringToHash(name.Substring(name.LastIndexOf('.') + 1));
                s.m_full = name.Contains(".") ? stateNameHash : StringToHash(layerName + "." + name);
            }
            m_states[layer] = s;
        }

        /// <summary>Moves to the state (at once: there is no blending here).</summary>
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
        {
            Play(stateHashName, layer, normalizedTimeOffset);
        }

        /// <summary>The state played on the layer (an empty state when none was).</summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo s;
            return m_states.TryGetValue(layerIndex, out s) ? s : new AnimatorStateInfo();
        }

        /// <summary>The state being blended to: always empty, as no transition runs.</summary>
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }

        /// <summary>Clears the parameters and the played states.</summary>
        public void Rebind()
        {
            m_floats.Clear(); m_ints.Clear(); m_bools.Clear(); m_triggers.Clear(); m_states.Clear(); m_weights.Clear();
        }
    }

    /// <summary>Stand-in for Unity's AnimatorStateInfo: the state a layer plays.</summary>
    public struct AnimatorStateInfo
    {
        internal int m_played;
        internal int m_short;
        internal int m_full;
        internal float m_startNorm;
        internal float m_enterTime;
        internal float m_speed;

        /// <summary>Hash of the state's full path ("Layer.State").</summary>
        public int fullPathHash { get { return m_full; } }
        /// <summary>Hash of the state's name without its layer.</summary>
        public int shortNameHash { get { return m_short; } }
        /// <summary>Time in the state, in loops of its one-second length.</summary>
        public float normalizedTime { get { return m_played == 0 ? 0f : m_startNorm + (Time.time - m_enterTime) * m_speed; } }
        /// <summary>Whether the name (short or full path) is this state's.</summary>
        public bool IsName(string name)
        {
            if (m_played == 0) return false;
            int h = Animator.StringToHash(name);
            return h == m_played || h == m_short || h == m_full;
        }
    }
}
