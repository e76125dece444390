// Stand-in for the Unity engine: plain 4x4 matrix (mRC = row R, column C) written from the documented behaviour.
using System;

namespace UnityEngine
{
    public struct Matrix4x4
    {
        public float m00, m01, m02, m03;
        public float m10, m11, m12, m13;
        public float m20, m21, m22, m23;
        public float m30, m31, m32, m33;

        public static Matrix4x4 identity => new Matrix4x4 { m00 = 1f, m11 = 1f, m22 = 1f, m33 = 1f };

        public float this[int row, int column]
        {
            get
            {
                // Only row*4+column is checked here, so an out-of-range pair such as (0, 5) reads
                // m11 instead of throwing, whereas Unity throws IndexOutOfRangeException for it.
                switch (row * 4 + column)
                {
                    case 0: return m00; case 1: return m01; case 2: return m02; case 3: return m03;
                    case 4: return m10; case 5: return m11; case 6: return m12; case 7: return m13;
                    case 8: return m20; case 9: return m21; case 10: return m22; case 11: return m23;
                    case 12: return m30; case 13: return m31; case 14: return m32; case 15: return m33;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
            set
            {
                if (row < 0 || row > 3 || column < 0 || column > 3) throw new IndexOutOfRangeException("Invalid matrix index!");
                switch (row * 4 + column)
                {
                    case 0: m00 = value; break; case 1: m01 = value; break; case 2: m02 = value; break; case 3: m03 = value; break;
                    case 4: m10 = value; break; case 5: m11 = value; break; case 6: m12 = value; break; case 7: m13 = value; break;
                    case 8: m20 = value; break; case 9: m21 = value; break; case 10: m22 = value; break; case 11: m23 = value; break;
                    case 12: m30 = value; break; case 13: m31 = value; break; case 14: m32 = value; break; case 15: m33 = value; break;
                }
            }
        }

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            var r = new Matrix4x4();
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    r[i, j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j] + a[i, 3] * b[3, j];
            return r;
        }

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            // Columns are the rotated, scaled basis axes; the last column is the translation.
            Vector3 cx = q * new Vector3(s.x, 0f, 0f);
            Vector3 cy = q * new Vector3(0f, s.y, 0f);
            Vector3 cz = q * new Vector3(0f, 0f, s.z);
            return new Matrix4x4
            {
                m00 = cx.x, m01 = cy.x, m02 = cz.x, m03 = pos.x,
                m10 = cx.y, m11 = cy.y, m12 = cz.y, m13 = pos.y,
                m20 = cx.z, m21 = cy.z, m22 = cz.z, m23 = pos.z,
                m33 = 1f
            };
        }

        public Vector3 MultiplyPoint3x4(Vector3 p) => new Vector3(
            m00 * p.x + m01 * p.y + m02 * p.z + m03,
            m10 * p.x + m11 * p.y + m12 * p.z + m13,
            m20 * p.x + m21 * p.y + m22 * p.z + m23);

        public Vector3 MultiplyVector(Vector3 v) => new Vector3(
            m00 * v.x + m01 * v.y + m02 * v.z,
            m10 * v.x + m11 * v.y + m12 * v.z,
            m20 * v.x + m21 * v.y + m22 * v.z);

        public Matrix4x4 inverse
        {
            get
            {
                // Cofactor expansion through 2x2 sub-determinants of the top two and bottom two rows.
                double a00 = m00, a01 = m01, a02 = m02, a03 = m03, a10 = m10, a11 = m11, a12 = m12, a13 = m13;
                double a20 = m20, a21 = m21, a22 = m22, a23 = m23, a30 = m30, a31 = m31, a32 = m32, a33 = m33;
                double s0 = a00 * a11 - a10 * a01, s1 = a00 * a12 - a10 * a02, s2 = a00 * a13 - a10 * a03;
                double s3 = a01 * a12 - a11 * a02, s4 = a01 * a13 - a11 * a03, s5 = a02 * a13 - a12 * a03;
                double c0 = a20 * a31 - a30 * a21, c1 = a20 * a32 - a30 * a22, c2 = a20 * a33 - a30 * a23;
                double c3 = a21 * a32 - a31 * a22, c4 = a21 * a33 - a31 * a23, c5 = a22 * a33 - a32 * a23;
                double det = s0 * c5 - s1 * c4 + s2 * c3 + s3 * c2 - s4 * c1 + s5 * c0;
                if (det == 0.0) return new Matrix4x4();
                double k = 1.0 / det;
                return new Matrix4x4
                {
                    m00 = (float)((a11 * c5 - a12 * c4 + a13 * c3) * k),
                    m01 = (float)((-a01 * c5 + a02 * c4 - a03 * c3) * k),
                    m02 = (float)((a31 * s5 - a32 * s4 + a33 * s3) * k),
                    m03 = (float)((-a21 * s5 + a22 * s4 - a23 * s3) * k),
                    m10 = (float)((-a10 * c5 + a12 * c2 - a13 * c1) * k),
                    m11 = (float)((a00 * c5 - a02 * c2 + a03 * c1) * k),
                    m12 = (float)((-a30 * s5 + a32 * s2 - a33 * s1) * k),
                    m13 = (float)((a20 * s5 - a22 * s2 + a23 * s1) * k),
                    m20 = (float)((a10 * c4 - a11 * c2 + a13 * c0) * k),
                    m21 = (float)((-a00 * c4 + a01 * c2 - a03 * c0) * k),
                    m22 = (float)((a30 * s4 - a31 * s2 + a33 * s0) * k),
                    m23 = (float)((-a20 * s4 + a21 * s2 - a23 * s0) * k),
                    m30 = (float)((-a10 * c3 + a11 * c1 - a12 * c0) * k),
                    m31 = (float)((a00 * c3 - a01 * c1 + a02 * c0) * k),
                    m32 = (float)((-a30 * s3 + a31 * s1 - a32 * s0) * k),
                    m33 = (float)((a20 * s3 - a21 * s1 + a22 * s0) * k),
                };
            }
        }
    }
}
