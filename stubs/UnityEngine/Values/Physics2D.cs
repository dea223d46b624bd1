// Stand-in for Unity's engine: UnityEngine.Physics2D, point, circle and ray queries against the active 2D colliders' shapes.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics2D
    {
        /// <summary>Every layer but "Ignore Raycast".</summary>
        public const int DefaultRaycastLayers = ~(1 << 2);
        /// <summary>Do ray queries that start inside a collider hit it (a setting of the project's 2D physics)?</summary>
        public static bool queriesStartInColliders = true;

        // The enabled colliders on active objects in the mask, by increasing z as Unity sorts overlap results.
        private static List<Collider2D> Candidates(int layerMask)
        {
            List<Collider2D> list = new List<Collider2D>();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
                if (c.isActiveAndEnabled && (layerMask & (1 << c.gameObject.layer)) != 0) list.Add(c);
            list.Sort((a, b) => a.transform.position.z.CompareTo(b.transform.position.z));
            return list;
        }

        /// <summary>The colliders whose shape holds the point.</summary>
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            return Candidates(layerMask).FindAll(c => c.OverlapPoint(point)).ToArray();
        }

        /// <summary>The colliders whose shape touches the circle.</summary>
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            return Candidates(layerMask).FindAll(c => c.OverlapCircle(point, radius)).ToArray();
        }

        /// <summary>The nearest collider along the ray within distance; a collider holding the origin is hit there, with the normal against the ray, unless queriesStartInColliders is off.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            Vector2 dir = direction.normalized;
            RaycastHit2D best = new RaycastHit2D();
            float bestDist = float.PositiveInfinity;
            foreach (Collider2D c in Candidates(layerMask))
            {
                float d; Vector2 n;
                if (c.OverlapPoint(origin)) { if (!queriesStartInColliders) continue; d = 0f; n = -dir; }
                else if (!c.Raycast(origin, dir, distance, out d, out n)) continue;
                if (d >= bestDist) continue;
                bestDist = d;
                best = new RaycastHit2D { collider = c, distance = d, normal = n, point = origin + dir * d };
            }
            return best;
        }
    }
}
