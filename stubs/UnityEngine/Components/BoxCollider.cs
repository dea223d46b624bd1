// Stand-in for Unity's engine: UnityEngine.BoxCollider, a box in the object's local space.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        /// <summary>Centre of the box in local space.</summary>
        public Vector3 center { get; set; }
        /// <summary>Size of the box in local space.</summary>
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds { get { return WorldBounds(center, size); } }
    }
}
