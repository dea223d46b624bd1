// Stand-in for Unity's engine: UnityEngine.Bounds, an axis-aligned box.
using System;

namespace UnityEngine
{
    public struct Bounds
    {
        /// <summary>Centre of the box.</summary>
        public Vector3 center;
        /// <summary>Half the size of the box.</summary>
        public Vector3 extents;

        /// <summary>Makes a box from its centre and full size.</summary>
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }

        public Vector3 size { get { return extents * 2f; } set { extents = value * 0.5f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }

        /// <summary>Grows the box to hold the point.</summary>
        public void Encapsulate(Vector3 p)
        {
            Vector3 lo = Vector3.Min(min, p), hi = Vector3.Max(max, p);
            center = (lo + hi) * 0.5f; extents = (hi - lo) * 0.5f;
        }

        /// <summary>Whether the point lies in the box (faces included).</summary>
        public bool Contains(Vector3 p)
        {
            Vector3 lo = min, hi = max;
            return p.x >= lo.x && p.x <= hi.x && p.y >= lo.y && p.y <= hi.y && p.z >= lo.z && p.z <= hi.z;
        }

        /// <summary>Slab test of the ray against the box; distance is where the ray enters (0 when it starts inside).</summary>
        public bool IntersectRay(Ray ray, out float distance)
        {
            float tmin = 0f, tmax = float.PositiveInfinity;
            Vector3 lo = min, hi = max, o = ray.origin, d = ray.direction;
            distance = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-12f) { if (o[i] < lo[i] || o[i] > hi[i]) return false; continue; }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            distance = tmin;
            return true;
        }
    }
}
