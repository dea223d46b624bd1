// Stand-in for Unity's engine: UnityEngine.PolygonCollider2D, an outline of points in local space (a unit box until set).
using System.Collections.Generic;

namespace UnityEngine
{
    public class PolygonCollider2D : Collider2D
    {
        /// <summary>The outline's points in local space.</summary>
        public Vector2[] points { get; set; } = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

        internal override List<Vector2> WorldPolygon()
        {
            List<Vector2> r = new List<Vector2>();
            foreach (Vector2 p in points) r.Add(transform.TransformPoint(p + offset));
            return r;
        }
    }
}
