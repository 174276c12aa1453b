// Stand-in for Unity: Matrix4x4, the column-major 4x4 matrix of poses and projections.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A 4x4 float matrix that multiplies column vectors. Field mRC is row R, column C; the fields
    /// and the single index are laid out column by column (index = row + 4 * column).
    /// new Matrix4x4() is all zeros.
    /// </summary>
    public struct Matrix4x4 : IEquatable<Matrix4x4>
    {
        #region CONSTANTS

        /// <summary>
        /// Two matrices are == when each pair of columns differs by a squared length below this.
        /// </summary>
        const float EQUALITY_SQR_EPSILON = 1e-10f;

        #endregion // CONSTANTS



        #region PUBLIC_FIELDS

        public float m00;
        public float m10;
        public float m20;
        public float m30;
        public float m01;
        public float m11;
        public float m21;
        public float m31;
        public float m02;
        public float m12;
        public float m22;
        public float m32;
        public float m03;
        public float m13;
        public float m23;
        public float m33;

        #endregion // PUBLIC_FIELDS



        #region CONSTRUCTION

        /// <summary>
        /// Builds the matrix from its four columns.
        /// </summary>
        public Matrix4x4(Vector4 column0, Vector4 column1, Vector4 column2, Vector4 column3)
        {
            m00 = column0.x; m10 = column0.y; m20 = column0.z; m30 = column0.w;
            m01 = column1.x; m11 = column1.y; m21 = column1.z; m31 = column1.w;
            m02 = column2.x; m12 = column2.y; m22 = column2.z; m32 = column2.w;
            m03 = column3.x; m13 = column3.y; m23 = column3.z; m33 = column3.w;
        }

        #endregion // CONSTRUCTION



        #region PROPERTIES

        public static Matrix4x4 identity
        {
            get
            {
                return new Matrix4x4(new Vector4(1f, 0f, 0f, 0f), new Vector4(0f, 1f, 0f, 0f),
                                     new Vector4(0f, 0f, 1f, 0f), new Vector4(0f, 0f, 0f, 1f));
            }
        }

        /// <summary>
        /// The element at index = row + 4 * column.
        /// </summary>
        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return m00;
                    case 1: return m10;
                    case 2: return m20;
                    case 3: return m30;
                    case 4: return m01;
                    case 5: return m11;
                    case 6: return m21;
                    case 7: return m31;
                    case 8: return m02;
                    case 9: return m12;
                    case 10: return m22;
                    case 11: return m32;
                    case 12: return m03;
                    case 13: return m13;
                    case 14: return m23;
                    case 15: return m33;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
        }

        public Matrix4x4 inverse
        {
            get { return Inverse(this); }
        }

        /// <summary>
        /// The rotation of the matrix, taken from its z (forward) and y (up) columns; their scale
        /// and any shear are ignored.
        /// </summary>
        public Quaternion rotation
        {
            get { return Quaternion.LookRotation(GetColumn(2), GetColumn(1)); }
        }

        /// <summary>
        /// The lengths of the x, y and z columns.
        /// </summary>
        public Vector3 lossyScale
        {
            get
            {
                return new Vector3(((Vector3)GetColumn(0)).magnitude,
                                   ((Vector3)GetColumn(1)).magnitude,
                                   ((Vector3)GetColumn(2)).magnitude);
            }
        }

        #endregion // PROPERTIES



        #region PUBLIC_METHODS

        public Vector4 GetColumn(int index)
        {
            switch (index)
            {
                case 0: return new Vector4(m00, m10, m20, m30);
                case 1: return new Vector4(m01, m11, m21, m31);
                case 2: return new Vector4(m02, m12, m22, m32);
                case 3: return new Vector4(m03, m13, m23, m33);
                default: throw new IndexOutOfRangeException("Invalid column index!");
            }
        }

        /// <summary>
        /// Transforms a point, with the projective divide by w.
        /// </summary>
        public Vector3 MultiplyPoint(Vector3 point)
        {
            float w = m30 * point.x + m31 * point.y + m32 * point.z + m33;
            return MultiplyPoint3x4(point) / w;
        }

        /// <summary>
        /// Transforms a point by an affine matrix (the bottom row is taken as 0, 0, 0, 1).
        /// </summary>
        public Vector3 MultiplyPoint3x4(Vector3 point)
        {
            return new Vector3(m00 * point.x + m01 * point.y + m02 * point.z + m03,
                               m10 * point.x + m11 * point.y + m12 * point.z + m13,
                               m20 * point.x + m21 * point.y + m22 * point.z + m23);
        }

        /// <summary>
        /// Translation * rotation * scale: scales first, then rotates, then moves to pos.
        /// </summary>
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            float xx = q.x * q.x, yy = q.y * q.y, zz = q.z * q.z;
            float xy = q.x * q.y, xz = q.x * q.z, yz = q.y * q.z;
            float wx = q.w * q.x, wy = q.w * q.y, wz = q.w * q.z;
            return new Matrix4x4(
                new Vector4((1f - 2f * (yy + zz)) * s.x, 2f * (xy + wz) * s.x, 2f * (xz - wy) * s.x, 0f),
                new Vector4(2f * (xy - wz) * s.y, (1f - 2f * (xx + zz)) * s.y, 2f * (yz + wx) * s.y, 0f),
                new Vector4(2f * (xz + wy) * s.z, 2f * (yz - wx) * s.z, (1f - 2f * (xx + yy)) * s.z, 0f),
                new Vector4(pos.x, pos.y, pos.z, 1f));
        }

        public static Matrix4x4 Scale(Vector3 vector)
        {
            Matrix4x4 m = identity;
            m.m00 = vector.x;
            m.m11 = vector.y;
            m.m22 = vector.z;
            return m;
        }

        /// <summary>
        /// The perspective projection of a camera with a vertical field of view in degrees, in
        /// the convention where view space looks down -z and clip z runs from -w to w.
        /// </summary>
        public static Matrix4x4 Perspective(float fov, float aspect, float zNear, float zFar)
        {
            float cot = 1f / Mathf.Tan(fov * Mathf.Deg2Rad * 0.5f);
            var m = new Matrix4x4();
            m.m00 = cot / aspect;
            m.m11 = cot;
            m.m22 = -(zFar + zNear) / (zFar - zNear);
            m.m23 = -2f * zFar * zNear / (zFar - zNear);
            m.m32 = -1f;
            return m;
        }

        /// <summary>
        /// The general inverse (Gauss-Jordan with pivoting, in double precision); a singular
        /// matrix gives all zeros.
        /// </summary>
        public static Matrix4x4 Inverse(Matrix4x4 m)
        {
            var a = new double[4, 8];
            for (int row = 0; row < 4; row++)
            {
                for (int col = 0; col < 4; col++)
                {
                    a[row, col] = m[row + 4 * col];
                }

                a[row, row + 4] = 1.0;
            }

            for (int col = 0; col < 4; col++)
            {
                int pivot = col;
                for (int row = col + 1; row < 4; row++)
                {
                    if (Math.Abs(a[row, col]) > Math.Abs(a[pivot, col]))
                    {
                        pivot = row;
                    }
                }

                if (Math.Abs(a[pivot, col]) < 1e-30)
                {
                    return new Matrix4x4();
                }

                for (int k = 0; k < 8; k++)
                {
                    double swap = a[col, k];
                    a[col, k] = a[pivot, k];
                    a[pivot, k] = swap;
                }

                double scale = a[col, col];
                for (int k = 0; k < 8; k++)
                {
                    a[col, k] /= scale;
                }

                for (int row = 0; row < 4; row++)
                {
                    double factor = a[row, col];
                    if (row == col || factor == 0.0)
                    {
                        continue;
                    }

                    for (int k = 0; k < 8; k++)
                    {
                        a[row, k] -= factor * a[col, k];
                    }
                }
            }

            var columns = new Vector4[4];
            for (int col = 0; col < 4; col++)
            {
                columns[col] = new Vector4((float)a[0, col + 4], (float)a[1, col + 4], (float)a[2, col + 4], (float)a[3, col + 4]);
            }

            return new Matrix4x4(columns[0], columns[1], columns[2], columns[3]);
        }

        public bool Equals(Matrix4x4 other)
        {
            for (int i = 0; i < 16; i++)
            {
                if (!this[i].Equals(other[i]))
                {
                    return false;
                }
            }

            return true;
        }

        public override bool Equals(object other)
        {
            return other is Matrix4x4 && Equals((Matrix4x4)other);
        }

        public override int GetHashCode()
        {
            int hash = 17;
            for (int i = 0; i < 16; i++)
            {
                hash = hash * 31 + this[i].GetHashCode();
            }

            return hash;
        }

        #endregion // PUBLIC_METHODS



        #region OPERATORS

        /// <summary>
        /// The matrix product: the result applies rhs first, then lhs.
        /// </summary>
        public static Matrix4x4 operator *(Matrix4x4 lhs, Matrix4x4 rhs)
        {
            var columns = new Vector4[4];
            for (int col = 0; col < 4; col++)
            {
                var sum = new float[4];
                for (int row = 0; row < 4; row++)
                {
                    for (int k = 0; k < 4; k++)
                    {
                        sum[row] += lhs[row + 4 * k] * rhs[k + 4 * col];
                    }
                }

                columns[col] = new Vector4(sum[0], sum[1], sum[2], sum[3]);
            }

            return new Matrix4x4(columns[0], columns[1], columns[2], columns[3]);
        }

        /// <summary>
        /// Approximate: true when every column differs by less than 1e-5 in length.
        /// </summary>
        public static bool operator ==(Matrix4x4 lhs, Matrix4x4 rhs)
        {
            for (int col = 0; col < 4; col++)
            {
                Vector4 a = lhs.GetColumn(col);
                Vector4 b = rhs.GetColumn(col);
                var d = new Vector4(a.x - b.x, a.y - b.y, a.z - b.z, a.w - b.w);
                if (d.x * d.x + d.y * d.y + d.z * d.z + d.w * d.w >= EQUALITY_SQR_EPSILON)
                {
                    return false;
                }
            }

            return true;
        }

        public static bool operator !=(Matrix4x4 lhs, Matrix4x4 rhs)
        {
            return !(lhs == rhs);
        }

        #endregion // OPERATORS
    }
}
