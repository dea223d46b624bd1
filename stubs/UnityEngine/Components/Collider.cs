// Stand-in for Unity's engine: UnityEngine.Collider, a 3D collider known by its world bounds.
namespace UnityEngine
{
    public class Collider : Component
    {
        /// <summary>Whether the collider takes part in queries.</summary>
        public bool enabled { get; set; } = true;

        /// <summary>World-space axis-aligned bounds (a unit box around the transform for a plain collider).</summary>
        public virtual Bounds bounds { get { return WorldBounds(Vector3.zero, Vector3.one); } }

        // World AABB of the local box (center, size) carried through the transform.
        internal Bounds WorldBounds(Vector3 center, Vector3 size)
        {
            Vector3 e = size * 0.5f;
            Bounds b = new Bounds(transform.TransformPoint(center - e), Vector3.zero);
            for (int i = 1; i < 8; i++)
                b.Encapsulate(transform.TransformPoint(center + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
            return b;
        }
    }
}
