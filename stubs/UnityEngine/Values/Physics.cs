// Stand-in for Unity's engine: UnityEngine.Physics, 3D ray queries against the active colliders' world bounds.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        /// <summary>Every enabled collider on an active object in the layer mask whose bounds the ray enters within maxDistance
        /// (a collider the ray starts inside is not hit, as in Unity).</summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = ~(1 << 2))
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || !c.gameObject.activeInHierarchy || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds b = c.bounds;
                float d;
                if (b.Contains(ray.origin) || !b.IntersectRay(ray, out d) || d > maxDistance) continue;
                hits.Add(new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) });
            }
            return hits.ToArray();
        }
    }
}
