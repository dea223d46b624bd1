// Stand-in for Unity's engine: UnityEngine.Texture, the base of image assets (a blank placeholder has no pixels).
namespace UnityEngine
{
    public class Texture : Object
    {
        /// <summary>Width in pixels.</summary>
        public virtual int width { get { return 0; } }
        /// <summary>Height in pixels.</summary>
        public virtual int height { get { return 0; } }
    }
}
