// Stand-in for Unity's engine: UnityEngine.Shader, a shader asset known by name.
namespace UnityEngine
{
    public class Shader : Object
    {
    }
}
