// Stand-in for Unity's engine: UnityEngine.TextureFormat (the stand-in keeps every texture as RGBA floats).
namespace UnityEngine
{
    public enum TextureFormat { ARGB32 = 5, RGBA32 = 4, DXT1 = 10 }
}
