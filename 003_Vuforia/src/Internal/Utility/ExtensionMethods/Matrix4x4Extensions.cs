/*
 * Decomposes a 4x4 matrix into position, rotation and scale, optionally converting the result from
 * Vuforia's coordinate convention into Unity's by mirroring along Z, and compares a Unity matrix
 * with a Vuforia matrix element by element.
 */
using System;
using UnityEngine;

namespace Vuforia.Internal.Utility.ExtensionMethods
{
    internal static class Matrix4x4Extensions
    {
        /// <summary>
        /// Position is the fourth column and scale the lengths of the first three columns; rotation
        /// comes from LookRotation with the Z column as forward and the Y column as up, so column
        /// lengths do not affect it.
        /// </summary>
        static void GetTRSProperties(this Matrix4x4 mat, out Vector3 position, out Quaternion rotation, out Vector3 scale)
        {
            position = mat.GetColumn(3);

            Vector3 columnX = mat.GetColumn(0);
            Vector3 columnY = mat.GetColumn(1);
            Vector3 columnZ = mat.GetColumn(2);
            // A negative triple product means the basis is mirrored, and that sign is put on X
            // scale, so a matrix built with scale (-2, 1, 1) decomposes to X scale -2 rather than
            // 2.
            bool isNegative = Vector3.Dot(Vector3.Cross(columnX, columnY), columnZ) < 0;

            scale = new Vector3(columnX.magnitude * (isNegative ? -1 : 1), columnY.magnitude, columnZ.magnitude);
            rotation = Quaternion.LookRotation(mat.GetColumn(2), mat.GetColumn(1));
        }

        public static void GetTRSFromVuforiaSpace(this Matrix4x4 matrix, out Vector3 position, out Quaternion rotation, out Vector3 scale)
        {
            GetTRSProperties(matrix, out position, out rotation, out scale);

            // Negating position z and the quaternion's z and w mirrors the pose across the XY
            // plane; negating z and w gives the same rotation as negating x and y, because q and
            // -q describe one rotation.
            position = new Vector3(position.x, position.y, -position.z);
            rotation = new Quaternion(rotation.x, rotation.y, -rotation.z, -rotation.w);
        }

        public static bool ApproxEquals(this Matrix4x4 unity, VuMatrix44F vuforiaMatrix)
        {
            // The Vuforia matrix is read in column order, with m0 to m3 matching Unity's first
            // column; float.Epsilon is the smallest positive float, so in practice only identical
            // values pass.
            return !(Math.Abs(unity.m00 - vuforiaMatrix.m0) > float.Epsilon) &&
                   !(Math.Abs(unity.m10 - vuforiaMatrix.m1) > float.Epsilon) &&
                   !(Math.Abs(unity.m20 - vuforiaMatrix.m2) > float.Epsilon) &&
                   !(Math.Abs(unity.m30 - vuforiaMatrix.m3) > float.Epsilon) &&
                   !(Math.Abs(unity.m01 - vuforiaMatrix.m4) > float.Epsilon) &&
                   !(Math.Abs(unity.m11 - vuforiaMatrix.m5) > float.Epsilon) &&
                   !(Math.Abs(unity.m21 - vuforiaMatrix.m6) > float.Epsilon) &&
                   !(Math.Abs(unity.m31 - vuforiaMatrix.m7) > float.Epsilon) &&
                   !(Math.Abs(unity.m02 - vuforiaMatrix.m8) > float.Epsilon) &&
                   !(Math.Abs(unity.m12 - vuforiaMatrix.m9) > float.Epsilon) &&
                   !(Math.Abs(unity.m22 - vuforiaMatrix.m10) > float.Epsilon) &&
                   !(Math.Abs(unity.m32 - vuforiaMatrix.m11) > float.Epsilon) &&
                   !(Math.Abs(unity.m03 - vuforiaMatrix.m12) > float.Epsilon) &&
                   !(Math.Abs(unity.m13 - vuforiaMatrix.m13) > float.Epsilon) &&
                   !(Math.Abs(unity.m23 - vuforiaMatrix.m14) > float.Epsilon) &&
                   !(Math.Abs(unity.m33 - vuforiaMatrix.m15) > float.Epsilon);
        }
    }
}
