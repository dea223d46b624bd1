// Stand-in for Unity's engine (UnityEngine.Transform): position, rotation and scale in a parent/children hierarchy.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Position, rotation and scale of a game object, local to its parent, and its place in the hierarchy.</summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform() { }
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        Vector3 m_localPosition = new Vector3(0f, 0f, 0f);
        Quaternion m_localRotation = Quaternion.identity;
        Vector3 m_localScale = new Vector3(1f, 1f, 1f);

        /// <summary>Position relative to the parent.</summary>
        public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
        /// <summary>Rotation relative to the parent.</summary>
        public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
        /// <summary>Scale relative to the parent.</summary>
        public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
        /// <summary>Local rotation as Euler angles in degrees.</summary>
        public Vector3 localEulerAngles { get { return m_localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

        /// <summary>World position.</summary>
        public Vector3 position
        {
            get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
            set { localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }
        /// <summary>World rotation.</summary>
        public Quaternion rotation
        {
            get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
            set { localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }
        /// <summary>World rotation as Euler angles in degrees.</summary>
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        /// <summary>World scale (the product of the scales up the hierarchy).</summary>
        public Vector3 lossyScale { get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); } }
        /// <summary>The world X axis of the transform.</summary>
        public Vector3 right { get { return rotation * Vector3.right; } }
        /// <summary>The world Y axis of the transform.</summary>
        public Vector3 up { get { return rotation * Vector3.up; } }
        /// <summary>The world Z axis of the transform.</summary>
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        /// <summary>Local to world matrix.</summary>
        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(m_localPosition, m_localRotation, m_localScale);
                return m_parent == null ? local : m_parent.localToWorldMatrix * local;
            }
        }
        /// <summary>World to local matrix.</summary>
        public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

        /// <summary>A local point to world space.</summary>
        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 w = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, p);
            return m_parent == null ? w : m_parent.TransformPoint(w);
        }
        /// <summary>A local point to world space.</summary>
        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
        /// <summary>A world point to local space.</summary>
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (m_parent != null) p = m_parent.InverseTransformPoint(p);
            return Vector3.Scale(Inv(m_localScale), Quaternion.Inverse(m_localRotation) * (p - m_localPosition));
        }
        static Vector3 Inv(Vector3 s) { return new Vector3(s.x == 0f ? 0f : 1f / s.x, s.y == 0f ? 0f : 1f / s.y, s.z == 0f ? 0f : 1f / s.z); }

        /// <summary>Rotates around a local axis by an angle in degrees.</summary>
        public void Rotate(Vector3 axis, float angle) { localRotation = m_localRotation * Quaternion.AngleAxis(angle, axis); }

        /// <summary>The parent (setting it keeps the world position).</summary>
        public Transform parent { get { return m_parent; } set { SetParent(value, true); } }
        /// <summary>Sets the parent; worldPositionStays keeps the world position, rotation and scale.</summary>
        public void SetParent(Transform parent) { SetParent(parent, true); }
        /// <summary>Sets the parent; worldPositionStays keeps the world position, rotation and scale.</summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == m_parent) return;
            for (Transform t = newParent; t != null; t = t.m_parent) if (t == this) { Debug.LogError("Cannot parent a transform to its own child."); return; }
            Vector3 pos = position, scale = lossyScale; Quaternion rot = rotation;
            UnityEngine.SceneManagement.SceneData scene = root.m_gameObject.m_scene;
            if (m_parent != null) m_parent.m_children.Remove(this);
            m_gameObject.m_scene = newParent == null ? scene ?? EngineLoop.SceneForNewObject() : null;
            m_parent = newParent;
            if (newParent != null) newParent.m_children.Add(this);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
                localScale = Vector3.Scale(scale, Inv(ps));
            }
            EngineLoop.Refresh(m_gameObject);
        }
        /// <summary>The topmost transform of the hierarchy.</summary>
        public Transform root { get { Transform t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
        /// <summary>Is this transform the parent or an ancestor of this one (or itself)?</summary>
        public bool IsChildOf(Transform parent) { for (Transform t = this; t != null; t = t.m_parent) if (t == parent) return true; return false; }
        /// <summary>Number of children.</summary>
        public int childCount { get { return m_children.Count; } }
        /// <summary>The child at this index.</summary>
        public Transform GetChild(int index) { return m_children[index]; }
        /// <summary>Index among the parent's children.</summary>
        public int GetSiblingIndex() { return m_parent == null ? 0 : m_parent.m_children.IndexOf(this); }
        /// <summary>Moves to this index among the parent's children.</summary>
        public void SetSiblingIndex(int index)
        {
            if (m_parent == null) return;
            List<Transform> l = m_parent.m_children;
            l.Remove(this);
            l.Insert(Mathf.Clamp(index, 0, l.Count), this);
        }

        /// <summary>The descendant at this path of child names separated by '/' (a blank placeholder makes a missing one).</summary>
        public Transform Find(string n) { return FindPath(n, m_gameObject.m_placeholder); }
        internal Transform FindPath(string path, bool create)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = part == ".." ? t.m_parent : t.m_children.Find(c => c.m_gameObject.m_name == part && !c.m_destroyed);
                if (next == null && create) next = Placeholders.BlankChild(t.m_gameObject, part).transform;
                if (next == null) return null;
                t = next;
            }
            return t;
        }
        internal IEnumerable<GameObject> Descendants(bool includeSelf)
        {
            if (includeSelf) yield return m_gameObject;
            foreach (Transform c in m_children.ToArray()) foreach (GameObject g in c.Descendants(true)) yield return g;
        }
        /// <summary>Enumerates the children.</summary>
        public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }
    }
}
