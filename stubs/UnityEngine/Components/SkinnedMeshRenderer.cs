// Stand-in for Unity's engine: UnityEngine.SkinnedMeshRenderer, keeps its local bounds.
namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
        /// <summary>Bounds of the mesh in local space.</summary>
        public Bounds localBounds { get; set; }
    }
}
