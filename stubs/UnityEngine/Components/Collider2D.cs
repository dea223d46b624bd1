// Stand-in for Unity's engine: UnityEngine.Collider2D, a 2D shape in the XY plane of the object (a plain collider is a unit box).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        /// <summary>Offset of the shape in local space.</summary>
        public Vector2 offset { get; set; }

        /// <summary>World-space axis-aligned bounds of the shape.</summary>
        public Bounds bounds
        {
            get
            {
                List<Vector2> poly = WorldPolygon();
                Vector3 z = new Vector3(0f, 0f, transform.position.z);
                Bounds b = new Bounds((Vector3)poly[0] + z, Vector3.zero);
                foreach (Vector2 p in poly) b.Encapsulate((Vector3)p + z);
                return b;
            }
        }

        /// <summary>The shape's outline in world XY.</summary>
        internal virtual List<Vector2> WorldPolygon() { return Box(offset, Vector2.one); }

        internal List<Vector2> Box(Vector2 center, Vector2 size)
        {
            Vector2 e = size * 0.5f;
            return new List<Vector2>
            {
                transform.TransformPoint(center + new Vector2(-e.x, -e.y)), transform.TransformPoint(center + new Vector2(e.x, -e.y)),
                transform.TransformPoint(center + new Vector2(e.x, e.y)), transform.TransformPoint(center + new Vector2(-e.x, e.y)),
            };
        }

        /// <summary>Whether the world point lies in the shape.</summary>
        internal bool OverlapPoint(Vector2 p)
        {
            List<Vector2> poly = WorldPolygon();
            bool inside = false;
            for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
                if ((poly[i].y > p.y) != (poly[j].y > p.y) && p.x < (poly[j].x - poly[i].x) * (p.y - poly[i].y) / (poly[j].y - poly[i].y) + poly[i].x)
                    inside = !inside;
            return inside;
        }

        /// <summary>Whether the circle touches the shape.</summary>
        internal bool OverlapCircle(Vector2 p, float radius)
        {
            if (OverlapPoint(p)) return true;
            List<Vector2> poly = WorldPolygon();
            for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
            {
                Vector2 a = poly[j], ab = poly[i] - a;
                float t = ab.sqrMagnitude > 0f ? Mathf.Clamp01(Vector2.Dot(p - a, ab) / ab.sqrMagnitude) : 0f;
                if ((a + ab * t - p).sqrMagnitude <= radius * radius) return true;
            }
            return false;
        }

        /// <summary>First crossing of the ray into the shape through its edge within maxDistance: the distance and the outward normal there. As in Box2D, a ray leaving the shape (from inside or from its edge) does not hit it.</summary>
        internal bool Raycast(Vector2 origin, Vector2 dir, float maxDistance, out float distance, out Vector2 normal)
        {
            distance = float.PositiveInfinity; normal = Vector2.zero;
            List<Vector2> poly = WorldPolygon();
            float area = 0f;
            for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++) area += poly[j].x * poly[i].y - poly[i].x * poly[j].y;
            for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
            {
                Vector2 a = poly[j], e = poly[i] - a;
                float den = dir.x * e.y - dir.y * e.x;
                if (Mathf.Abs(den) < 1e-9f) continue;
                Vector2 ao = a - origin;
                float t = (ao.x * e.y - ao.y * e.x) / den, u = (ao.x * dir.y - ao.y * dir.x) / den;
                if (t < 0f || t > maxDistance || u < 0f || u > 1f || t >= distance) continue;
                Vector2 n = (area >= 0f ? new Vector2(e.y, -e.x) : new Vector2(-e.y, e.x)).normalized;
                if (Vector2.Dot(n, dir) >= 0f) continue;
                distance = t;
                normal = n;
            }
            return !float.IsPositiveInfinity(distance);
        }
    }
}
