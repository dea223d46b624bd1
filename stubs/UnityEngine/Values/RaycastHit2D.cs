// Stand-in for Unity's engine: UnityEngine.RaycastHit2D, what a 2D ray query hit (false when nothing).
namespace UnityEngine
{
    public struct RaycastHit2D
    {
        /// <summary>The collider hit, null when nothing was hit.</summary>
        public Collider2D collider { get; set; }
        /// <summary>Where the ray met the collider's edge, in world space.</summary>
        public Vector2 point { get; set; }
        /// <summary>Surface normal at the point.</summary>
        public Vector2 normal { get; set; }
        /// <summary>Distance from the ray's origin to the point.</summary>
        public float distance { get; set; }
        /// <summary>The hit collider's transform.</summary>
        public Transform transform { get { return collider != null ? collider.transform : null; } }

        /// <summary>True when something was hit.</summary>
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }
}
