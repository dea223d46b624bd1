// Stand-in for Unity's engine: UnityEngine.ParticleSystemRenderer.
namespace UnityEngine
{
    public class ParticleSystemRenderer : Renderer
    {
    }
}
