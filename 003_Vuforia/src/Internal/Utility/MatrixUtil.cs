/*
 * Converts a 16-float array into a Unity Matrix4x4 and splits such a matrix into position,
 * rotation and scale.
 */
using UnityEngine;

namespace Vuforia.Internal.Utility
{
    /// <summary>
    /// Static class to handle copying data structured for Unity's native matricies and quaternions.
    /// </summary>
    static class MatrixUtil
    {
        /// <summary>
        /// The array is read column by column: elements 0 to 3 fill the first column, and elements
        /// 12 to 14 hold the translation that GetPosition reads back.
        /// </summary>
        public static Matrix4x4 MatrixFromArray(float[] array)
        {
            Matrix4x4 m = new Matrix4x4();
            m.m00 = array[0];
            m.m10 = array[1];
            m.m20 = array[2];
            m.m30 = array[3];
            m.m01 = array[4];
            m.m11 = array[5];
            m.m21 = array[6];
            m.m31 = array[7];
            m.m02 = array[8];
            m.m12 = array[9];
            m.m22 = array[10];
            m.m32 = array[11];
            m.m03 = array[12];
            m.m13 = array[13];
            m.m23 = array[14];
            m.m33 = array[15];
            return m;
        }

        public static Quaternion GetRotation(Matrix4x4 matrix)
        {
#pragma warning disable 618
            // The rotation uses the Z column as forward and the Y column as up. LookRotation uses
            // only their directions, so scale does not change the result, and the X column is not
            // used.
            return Quaternion.LookRotation(matrix.GetColumn(2), matrix.GetColumn(1));
#pragma warning restore 618
        }

        public static Vector3 GetPosition(Matrix4x4 matrix)
        {
            float x = matrix.m03;
            float y = matrix.m13;
            float z = matrix.m23;
            return new Vector3(x, y, z);
        }

        public static Vector3 GetScale(Matrix4x4 matrix)
        {
#pragma warning disable 618
            Vector3 xAxis = matrix.GetColumn(0);
            Vector3 yAxis = matrix.GetColumn(1);
            Vector3 zAxis = matrix.GetColumn(2);
#pragma warning restore 618
            // Mirroring is detected from the sign of (X cross Y) dot Z and placed on X: for the
            // columns (-2,0,0), (0,3,0) and (0,0,4) that product is -24, so the scale is (-2, 3,
            // 4).
            float sign = Vector3.Dot(Vector3.Cross(xAxis, yAxis), zAxis) < 0 ? -1 : 1;
            return new Vector3(xAxis.magnitude * sign, yAxis.magnitude, zAxis.magnitude);
        }
    }
}
