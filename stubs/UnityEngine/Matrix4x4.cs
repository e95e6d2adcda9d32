// Stand-in for Unity's Matrix4x4: a 4x4 transform matrix (column vectors: M * point) with TRS and inverse.
using System;

namespace UnityEngine
{
    public struct Matrix4x4
    {
        // mRC = row R, column C.
        internal float m00, m01, m02, m03;
        internal float m10, m11, m12, m13;
        internal float m20, m21, m22, m23;
        internal float m30, m31, m32, m33;

        public static Matrix4x4 identity
        {
            get
            {
                Matrix4x4 m = new Matrix4x4();
                m.m00 = 1f; m.m11 = 1f; m.m22 = 1f; m.m33 = 1f;
                return m;
            }
        }

        public float this[int row, int column]
        {
            get { return Get(Index(row, column)); }
            set { Set(Index(row, column), value); }
        }

        // Translation * Rotation * Scale: scales, then rotates, then moves a point.
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            Vector3 c0 = q * new Vector3(s.x, 0f, 0f);
            Vector3 c1 = q * new Vector3(0f, s.y, 0f);
            Vector3 c2 = q * new Vector3(0f, 0f, s.z);
            Matrix4x4 m = new Matrix4x4();
            m.m00 = c0.x; m.m01 = c1.x; m.m02 = c2.x; m.m03 = pos.x;
            m.m10 = c0.y; m.m11 = c1.y; m.m12 = c2.y; m.m13 = pos.y;
            m.m20 = c0.z; m.m21 = c1.z; m.m22 = c2.z; m.m23 = pos.z;
            m.m33 = 1f;
            return m;
        }

        // The inverse matrix; all zeros when the matrix is singular.
        public Matrix4x4 inverse
        {
            get
            {
                double[] a = new double[16];
                for (int i = 0; i < 16; i++) a[i] = Get(i);
                double[] inv = new double[16];
                for (int r = 0; r < 4; r++)
                    for (int c = 0; c < 4; c++)
                    {
                        // inverse[r,c] = cofactor(c,r) / det
                        double minor = Minor3(a, c, r);
                        inv[r * 4 + c] = ((r + c) % 2 == 0 ? 1 : -1) * minor;
                    }
                double det = 0;
                for (int c = 0; c < 4; c++) det += a[c] * inv[c * 4];
                Matrix4x4 m = new Matrix4x4();
                if (det == 0 || double.IsNaN(det)) return m;
                for (int i = 0; i < 16; i++) m.Set(i, (float)(inv[i] / det));
                return m;
            }
        }

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            Matrix4x4 m = new Matrix4x4();
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                {
                    float sum = 0f;
                    for (int k = 0; k < 4; k++) sum += a.Get(r * 4 + k) * b.Get(k * 4 + c);
                    m.Set(r * 4 + c, sum);
                }
            return m;
        }

        // Full projective transform of a point, divided by w.
        public Vector3 MultiplyPoint(Vector3 p)
        {
            float x = m00 * p.x + m01 * p.y + m02 * p.z + m03;
            float y = m10 * p.x + m11 * p.y + m12 * p.z + m13;
            float z = m20 * p.x + m21 * p.y + m22 * p.z + m23;
            float w = m30 * p.x + m31 * p.y + m32 * p.z + m33;
            w = 1f / w;
            return new Vector3(x * w, y * w, z * w);
        }

        // Affine transform of a point (bottom row ignored).
        public Vector3 MultiplyPoint3x4(Vector3 p)
        {
            return new Vector3(
                m00 * p.x + m01 * p.y + m02 * p.z + m03,
                m10 * p.x + m11 * p.y + m12 * p.z + m13,
                m20 * p.x + m21 * p.y + m22 * p.z + m23);
        }

        // Transforms a direction (no translation).
        public Vector3 MultiplyVector(Vector3 v)
        {
            return new Vector3(
                m00 * v.x + m01 * v.y + m02 * v.z,
                m10 * v.x + m11 * v.y + m12 * v.z,
                m20 * v.x + m21 * v.y + m22 * v.z);
        }

        // Determinant of the 3x3 left after removing row skipRow and column skipCol.
        static double Minor3(double[] a, int skipRow, int skipCol)
        {
            double[] s = new double[9];
            int n = 0;
            for (int r = 0; r < 4; r++)
            {
                if (r == skipRow) continue;
                for (int c = 0; c < 4; c++)
                    if (c != skipCol) s[n++] = a[r * 4 + c];
            }
            return s[0] * (s[4] * s[8] - s[5] * s[7]) - s[1] * (s[3] * s[8] - s[5] * s[6]) + s[2] * (s[3] * s[7] - s[4] * s[6]);
        }

        static int Index(int row, int column)
        {
            if (row < 0 || row > 3 || column < 0 || column > 3) throw new IndexOutOfRangeException("Invalid matrix index!");
            return row * 4 + column;
        }

        float Get(int i)
        {
            switch (i)
            {
                case 0: return m00; case 1: return m01; case 2: return m02; case 3: return m03;
                case 4: return m10; case 5: return m11; case 6: return m12; case 7: return m13;
                case 8: return m20; case 9: return m21; case 10: return m22; case 11: return m23;
                case 12: return m30; case 13: return m31; case 14: return m32; case 15: return m33;
                default: throw new IndexOutOfRangeException("Invalid matrix index!");
            }
        }

        void Set(int i, float v)
        {
            switch (i)
            {
                case 0: m00 = v; break; case 1: m01 = v; break; case 2: m02 = v; break; case 3: m03 = v; break;
                case 4: m10 = v; break; case 5: m11 = v; break; case 6: m12 = v; break; case 7: m13 = v; break;
                case 8: m20 = v; break; case 9: m21 = v; break; case 10: m22 = v; break; case 11: m23 = v; break;
                case 12: m30 = v; break; case 13: m31 = v; break; case 14: m32 = v; break; case 15: m33 = v; break;
                default: throw new IndexOutOfRangeException("Invalid matrix index!");
            }
        }
    }
}
