// Stand-in for Unity's engine: UnityEngine.Texture2D, pixels kept in memory (row 0 at the bottom); PNG through BigGustave.
using System;
using BigGustave;

namespace UnityEngine
{
    public class Texture2D : Texture
    {
        private int m_width;
        private int m_height;
        private Color[] m_pixels;

        /// <summary>A texture of the given size, every pixel clear.</summary>
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>A texture of the given size, every pixel clear; the format is kept as RGBA.</summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            m_width = Math.Max(0, width); m_height = Math.Max(0, height);
            m_pixels = new Color[m_width * m_height];
        }

        public override int width { get { return m_width; } }
        public override int height { get { return m_height; } }

        /// <summary>A copy of the pixels, left to right, bottom to top.</summary>
        public Color[] GetPixels() { return (Color[])m_pixels.Clone(); }
        /// <summary>A copy of the pixels of the mip level (only level 0 is kept).</summary>
        public Color[] GetPixels(int miplevel) { return GetPixels(); }

        /// <summary>Replaces every pixel; the array must hold width × height colours.</summary>
        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != m_pixels.Length) throw new ArgumentException("Texture2D.SetPixels: array size does not match the texture size");
            Array.Copy(colors, m_pixels, colors.Length);
        }

        /// <summary>Uploads the pixels (nothing to do without a GPU).</summary>
        public void Apply() { }

        /// <summary>Copies the rectangle of the active render texture into this texture at (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int dx = destX + x, dy = destY + y;
                    if (dx < 0 || dy < 0 || dx >= m_width || dy >= m_height) continue;
                    m_pixels[dy * m_width + dx] = rt != null ? rt.GetPixel((int)source.x + x, (int)source.y + y) : Color.black;
                }
        }

        /// <summary>Replaces size and pixels with a PNG image; false when the bytes are not a PNG.</summary>
        public bool LoadImage(byte[] data)
        {
            Png png;
            try { png = Png.Open(data, (IChunkVisitor)null); }
            catch (Exception) { return false; }
            m_width = png.Width; m_height = png.Height;
            m_pixels = new Color[m_width * m_height];
            for (int y = 0; y < m_height; y++)
                for (int x = 0; x < m_width; x++)
                {
                    Pixel p = png.GetPixel(x, m_height - 1 - y);
                    m_pixels[y * m_width + x] = new Color(p.R / 255f, p.G / 255f, p.B / 255f, p.A / 255f);
                }
            return true;
        }

        /// <summary>The pixels as a PNG file with alpha.</summary>
        public byte[] EncodeToPNG()
        {
            PngBuilder b = PngBuilder.Create(m_width, m_height, true);
            for (int y = 0; y < m_height; y++)
                for (int x = 0; x < m_width; x++)
                {
                    Color c = m_pixels[y * m_width + x];
                    b.SetPixel(new Pixel(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a), false), x, m_height - 1 - y);
                }
            return b.Save(new PngBuilder.SaveOptions());
        }

        private static byte ToByte(float f) { return (byte)Mathf.Clamp(Mathf.RoundToInt(f * 255f), 0, 255); }
    }
}
