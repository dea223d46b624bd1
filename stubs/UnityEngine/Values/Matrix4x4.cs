// Stand-in for Unity's engine: UnityEngine.Matrix4x4, a 4x4 affine/projective matrix (column vectors, as Unity).
namespace UnityEngine
{
    public struct Matrix4x4
    {
        /// <summary>
        /// A default Matrix4x4 has no array, and its indexer then reads the identity matrix in this
        /// stub. Unity's default Matrix4x4 is all zeros instead.
        /// </summary>
        private readonly float[] m_m;

        private Matrix4x4(float[] m) { m_m = m; }

        /// <summary>Element at row, column.</summary>
        public float this[int row, int column] { get { return m_m == null ? (row == column ? 1f : 0f) : m_m[row * 4 + column]; } }

        /// <summary>Translation, rotation and scale as one matrix (scale applied first).</summary>
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            Vector3 x = q * new Vector3(s.x, 0f, 0f), y = q * new Vector3(0f, s.y, 0f), z = q * new Vector3(0f, 0f, s.z);
            return new Matrix4x4(new float[] { x.x, y.x, z.x, pos.x, x.y, y.y, z.y, pos.y, x.z, y.z, z.z, pos.z, 0f, 0f, 0f, 1f });
        }

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            float[] r = new float[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    float s = 0f;
                    for (int k = 0; k < 4; k++) s += a[i, k] * b[k, j];
                    r[i * 4 + j] = s;
                }
            return new Matrix4x4(r);
        }

        /// <summary>The inverse (Gauss-Jordan); zero when singular.</summary>
        public Matrix4x4 inverse
        {
            get
            {
                double[,] a = new double[4, 8];
                for (int i = 0; i < 4; i++) { for (int j = 0; j < 4; j++) a[i, j] = this[i, j]; a[i, 4 + i] = 1.0; }
                for (int c = 0; c < 4; c++)
                {
                    int p = c;
                    for (int r = c + 1; r < 4; r++) if (System.Math.Abs(a[r, c]) > System.Math.Abs(a[p, c])) p = r;
                    if (System.Math.Abs(a[p, c]) < 1e-12) return new Matrix4x4(new float[16]);
                    for (int j = 0; j < 8; j++) { double t = a[c, j]; a[c, j] = a[p, j]; a[p, j] = t; }
                    double d = a[c, c];
                    for (int j = 0; j < 8; j++) a[c, j] /= d;
                    for (int r = 0; r < 4; r++)
                    {
                        if (r == c) continue;
                        double f = a[r, c];
                        for (int j = 0; j < 8; j++) a[r, j] -= f * a[c, j];
                    }
                }
                float[] m = new float[16];
                for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) m[i * 4 + j] = (float)a[i, 4 + j];
                return new Matrix4x4(m);
            }
        }

        /// <summary>Transforms a direction (the upper 3x3 part: rotation and scale, no translation).</summary>
        public Vector3 MultiplyVector(Vector3 v)
        {
            return new Vector3(this[0, 0] * v.x + this[0, 1] * v.y + this[0, 2] * v.z,
                               this[1, 0] * v.x + this[1, 1] * v.y + this[1, 2] * v.z,
                               this[2, 0] * v.x + this[2, 1] * v.y + this[2, 2] * v.z);
        }
    }
}
