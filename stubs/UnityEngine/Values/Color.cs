// Stand-in for Unity's engine: UnityEngine.Color, an RGBA colour of floats.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Color : IEquatable<Color>
    {
        public float r;
        public float g;
        public float b;
        public float a;

        /// <summary>Makes a colour from its components.</summary>
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        /// <summary>Makes an opaque colour.</summary>
        public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; a = 1f; }

        /// <summary>
        /// Only five named colours are defined in this stub, while Unity's Color also offers red,
        /// green, yellow, cyan, magenta, clear and others.
        /// </summary>
        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
        public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
        public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
        public static Color blue { get { return new Color(0f, 0f, 1f, 1f); } }

        /// <summary>Luminance of the colour (0.299 r + 0.587 g + 0.114 b).</summary>
        public float grayscale { get { return 0.299f * r + 0.587f * g + 0.114f * b; } }

        /// <summary>Interpolates the components, t clamped.</summary>
        public static Color Lerp(Color x, Color y, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
        }

        /// <summary>Hue, saturation and value, each in [0,1].</summary>
        public static void RGBToHSV(Color c, out float h, out float s, out float v)
        {
            float max = Math.Max(c.r, Math.Max(c.g, c.b)), min = Math.Min(c.r, Math.Min(c.g, c.b)), d = max - min;
            v = max;
            s = max > 0f ? d / max : 0f;
            if (d <= 0f) { h = 0f; return; }
            if (max == c.r) h = (c.g - c.b) / d;
            else if (max == c.g) h = 2f + (c.b - c.r) / d;
            else h = 4f + (c.r - c.g) / d;
            h /= 6f;
            if (h < 0f) h += 1f;
        }

        /// <summary>Opaque colour from hue, saturation and value in [0,1].</summary>
        public static Color HSVToRGB(float h, float s, float v)
        {
            if (s <= 0f) return new Color(v, v, v, 1f);
            float hh = (h - (float)Math.Floor(h)) * 6f;
            int i = (int)Math.Floor(hh) % 6;
            float f = hh - (float)Math.Floor(hh), p = v * (1f - s), q = v * (1f - s * f), t = v * (1f - s * (1f - f));
            switch (i)
            {
                case 0: return new Color(v, t, p, 1f);
                case 1: return new Color(q, v, p, 1f);
                case 2: return new Color(p, v, t, 1f);
                case 3: return new Color(p, q, v, 1f);
                case 4: return new Color(t, p, v, 1f);
                default: return new Color(v, p, q, 1f);
            }
        }

        public static Color operator +(Color x, Color y) { return new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a); }
        public static Color operator -(Color x, Color y) { return new Color(x.r - y.r, x.g - y.g, x.b - y.b, x.a - y.a); }
        public static Color operator *(Color x, Color y) { return new Color(x.r * y.r, x.g * y.g, x.b * y.b, x.a * y.a); }
        public static Color operator *(Color x, float d) { return new Color(x.r * d, x.g * d, x.b * d, x.a * d); }
        public static Color operator *(float d, Color x) { return new Color(x.r * d, x.g * d, x.b * d, x.a * d); }
        public static Color operator /(Color x, float d) { return new Color(x.r / d, x.g / d, x.b / d, x.a / d); }
        /// <summary>Equal when the components are within float tolerance, as in Unity.</summary>
        public static bool operator ==(Color x, Color y) { float dr = x.r - y.r, dg = x.g - y.g, db = x.b - y.b, da = x.a - y.a; return dr * dr + dg * dg + db * db + da * da < 9.99999944E-11f; }
        public static bool operator !=(Color x, Color y) { return !(x == y); }

        public bool Equals(Color o) { return r.Equals(o.r) && g.Equals(o.g) && b.Equals(o.b) && a.Equals(o.a); }
        public override bool Equals(object o) { return o is Color c && Equals(c); }
        public override int GetHashCode() { return HashCode.Combine(r, g, b, a); }
        /// <summary>"RGBA(r, g, b, a)" with three decimals, as Unity prints it.</summary>
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
    }
}
