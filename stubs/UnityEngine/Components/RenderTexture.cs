// Stand-in for Unity's engine: UnityEngine.RenderTexture, a target that a camera clears to its background colour.
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        private readonly int m_width;
        private readonly int m_height;
        private readonly Color[] m_pixels;

        /// <summary>The render texture that ReadPixels reads.</summary>
        public static RenderTexture active { get; set; }

        /// <summary>A render texture of the given size.</summary>
        public RenderTexture(int width, int height, int depth)
        {
            m_width = System.Math.Max(0, width); m_height = System.Math.Max(0, height);
            m_pixels = new Color[m_width * m_height];
        }

        /// <summary>A render texture of the given size from the pool (a new one here: nothing is pooled).</summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return new RenderTexture(width, height, depthBuffer); }
        /// <summary>Gives a texture from GetTemporary back to the pool (nothing to free here).</summary>
        public static void ReleaseTemporary(RenderTexture temp) { }

        public override int width { get { return m_width; } }
        public override int height { get { return m_height; } }

        internal Color GetPixel(int x, int y) { return x >= 0 && y >= 0 && x < m_width && y < m_height ? m_pixels[y * m_width + x] : Color.black; }

        internal void Fill(Color c) { for (int i = 0; i < m_pixels.Length; i++) m_pixels[i] = c; }
    }
}
