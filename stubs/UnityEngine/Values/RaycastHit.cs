// Stand-in for Unity's engine: UnityEngine.RaycastHit, what a 3D ray query hit.
namespace UnityEngine
{
    public struct RaycastHit
    {
        /// <summary>The collider hit.</summary>
        public Collider collider { get; set; }
        /// <summary>Where the ray met the collider's bounds, in world space.</summary>
        public Vector3 point { get; set; }
        /// <summary>Distance from the ray's origin to the point.</summary>
        public float distance { get; set; }
        /// <summary>The hit collider's transform.</summary>
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }
}
