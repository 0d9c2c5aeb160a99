// Stand-in for the Unity engine's Matrix4x4: column-vector 4x4 matrices (TRS, product, inverse, point transforms).
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public struct Matrix4x4
    {
        [InlineArray(16)] struct Cells { float e; }
        Cells c; // column-major, as Unity's index

        public float this[int i]
        {
            get => i >= 0 && i < 16 ? c[i] : throw new IndexOutOfRangeException("Invalid matrix index!");
            set { if (i < 0 || i >= 16) throw new IndexOutOfRangeException("Invalid matrix index!"); c[i] = value; }
        }
        public float this[int row, int col] { get => this[row + col * 4]; set => this[row + col * 4] = value; }

        public static Matrix4x4 identity { get { var m = new Matrix4x4(); m[0] = m[5] = m[10] = m[15] = 1; return m; } }

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            var m = identity;
            Vector3[] cols = { q * new Vector3(s.x, 0, 0), q * new Vector3(0, s.y, 0), q * new Vector3(0, 0, s.z), pos };
            for (int j = 0; j < 4; j++)
                for (int i = 0; i < 3; i++) m[i, j] = cols[j][i];
            return m;
        }

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            var r = new Matrix4x4();
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    r[i, j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j] + a[i, 3] * b[3, j];
            return r;
        }

        public Vector3 MultiplyPoint(Vector3 p)
        {
            float w = this[3, 0] * p.x + this[3, 1] * p.y + this[3, 2] * p.z + this[3, 3];
            return MultiplyPoint3x4(p) / w;
        }
        public Vector3 MultiplyPoint3x4(Vector3 p) => MultiplyVector(p) + GetColumn3(3);
        public Vector3 MultiplyVector(Vector3 v) => GetColumn3(0) * v.x + GetColumn3(1) * v.y + GetColumn3(2) * v.z;
        Vector3 GetColumn3(int j) => new Vector3(this[0, j], this[1, j], this[2, j]);
        public Vector3 GetPosition() => GetColumn3(3);

        // Rotation of the (possibly scaled) rotation part.
        public Quaternion rotation
        {
            get
            {
                Vector3 f = GetColumn3(2), u = GetColumn3(1);
                return f.sqrMagnitude > 0 ? Quaternion.LookRotation(f, u) : Quaternion.identity;
            }
        }

        // Gauss-Jordan elimination with partial pivoting; the zero matrix when singular, as Unity.
        public Matrix4x4 inverse
        {
            get
            {
                Matrix4x4 a = this, r = identity;
                for (int col = 0; col < 4; col++)
                {
                    int p = col;
                    for (int i = col + 1; i < 4; i++) if (Math.Abs(a[i, col]) > Math.Abs(a[p, col])) p = i;
                    if (Math.Abs(a[p, col]) < 1e-12f) return new Matrix4x4();
                    for (int j = 0; j < 4; j++)
                    {
                        (a[col, j], a[p, j]) = (a[p, j], a[col, j]);
                        (r[col, j], r[p, j]) = (r[p, j], r[col, j]);
                    }
                    float d = a[col, col];
                    for (int j = 0; j < 4; j++) { a[col, j] /= d; r[col, j] /= d; }
                    for (int i = 0; i < 4; i++)
                    {
                        if (i == col) continue;
                        float f = a[i, col];
                        for (int j = 0; j < 4; j++) { a[i, j] -= f * a[col, j]; r[i, j] -= f * r[col, j]; }
                    }
                }
                return r;
            }
        }
    }
}
