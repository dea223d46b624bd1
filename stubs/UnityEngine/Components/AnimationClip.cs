// Stand-in for Unity's engine: UnityEngine.AnimationClip, known by name and length, with the curves set by SetCurve (a transform's local position and scale).
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        [SerializeField] private float m_length;
        private readonly List<(string path, string property, AnimationCurve curve)> m_curves = new List<(string, string, AnimationCurve)>();

        /// <summary>Length in seconds (0 for a blank placeholder).</summary>
        public float length { get { return m_length; } }

        /// <summary>Sets the curve of a Transform's "localPosition.x/y/z" or "localScale.x/y/z" at relativePath below the animated object ("" for itself); the clip lasts to its last key.</summary>
        public void SetCurve(string relativePath, System.Type type, string propertyName, AnimationCurve curve)
        {
            m_curves.Add((relativePath, propertyName, curve));
            m_length = Mathf.Max(m_length, curve[curve.length - 1].time);
        }

        /// <summary>Puts the curves' values at this time on the objects below root.</summary>
        internal void Sample(Transform root, float time)
        {
            foreach (var (path, property, curve) in m_curves)
            {
                Transform t = path == "" ? root : root.Find(path);
                if (t == null) continue;
                bool scale = property.StartsWith("localScale");
                Vector3 v = scale ? t.localScale : t.localPosition;
                v["xyz".IndexOf(property[property.Length - 1])] = curve.Evaluate(time);
                if (scale) t.localScale = v; else t.localPosition = v;
            }
        }
    }
}
