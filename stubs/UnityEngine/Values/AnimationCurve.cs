// Stand-in for Unity's engine: UnityEngine.AnimationCurve, evaluated on its keys with Hermite tangents, clamped at the ends.
using System;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] private Keyframe[] m_Curve;

        /// <summary>A curve through the given keys.</summary>
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        /// <summary>The keys sorted by time. A curve without keys (an unset serialized curve) stands as the line (0,0)-(1,1).</summary>
        public Keyframe[] keys
        {
            get { return (Keys()).Clone() as Keyframe[]; }
            set
            {
                m_Curve = value != null ? (Keyframe[])value.Clone() : new Keyframe[0];
                Array.Sort(m_Curve, (a, b) => a.time.CompareTo(b.time));
            }
        }

        /// <summary>Number of keys.</summary>
        public int length { get { return Keys().Length; } }

        /// <summary>The key at index.</summary>
        public Keyframe this[int index] { get { return Keys()[index]; } }

        private Keyframe[] Keys()
        {
            return m_Curve != null && m_Curve.Length > 0 ? m_Curve : new Keyframe[] { new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f) };
        }

        /// <summary>Value at time: Hermite between the surrounding keys, the end values outside them; a key with an infinite tangent holds its value.</summary>
        public float Evaluate(float time)
        {
            Keyframe[] k = Keys();
            if (k.Length == 1 || time <= k[0].time) return k[0].value;
            if (time >= k[k.Length - 1].time) return k[k.Length - 1].value;
            int i = 0;
            while (i < k.Length - 2 && time >= k[i + 1].time) i++;
            Keyframe a = k[i], b = k[i + 1];
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * a.outTangent * dt + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * b.inTangent * dt;
        }

        /// <summary>A smooth curve from (timeStart, valueStart) to (timeEnd, valueEnd) with flat ends.</summary>
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }
    }
}
