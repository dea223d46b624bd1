// Stand-in for Unity's engine: UnityEngine.Font, a font asset known by name.
namespace UnityEngine
{
    public class Font : Object
    {
    }
}
