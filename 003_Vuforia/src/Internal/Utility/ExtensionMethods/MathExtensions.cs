/*
 * Converts between Unity vectors and the Vu vector structs field by field, and turns a Pose into a
 * translation-rotation-scale matrix.
 */
using UnityEngine;
using Vuforia.Internal.Core;
using Pose = Vuforia.Internal.Core.Pose;

namespace Vuforia.Internal.Utility.ExtensionMethods
{
    internal static class MathExtensions
    {
        public static VuVector2F ToVuVector2(this Vector2 vector)
        {
            return new VuVector2F(vector.x, vector.y);
        }

        public static Vector2 ToVector2(this VuVector2F vector)
        {
            return new Vector2(vector.x, vector.y);
        }

        /// <summary>
        /// The 2D input gets z set to 0, so (3, 4) becomes (3, 4, 0).
        /// </summary>
        public static VuVector3F ToVuVector3(this Vector2 vector)
        {
            return new VuVector3F(vector.x, vector.y, 0);
        }

        public static VuVector3F ToVuVector3(this Vector3 vector)
        {
            return new VuVector3F(vector.x, vector.y, vector.z);
        }

        /// <summary>
        /// The two-argument Vector3 constructor sets z to 0, matching the ToVuVector3 overload for
        /// Vector2.
        /// </summary>
        public static Vector3 ToVector3(this VuVector2F vector)
        {
            return new Vector3(vector.x, vector.y);
        }

        public static Vector3 ToVector3(this VuVector3F vector)
        {
            return new Vector3(vector.x, vector.y, vector.z);
        }

        public static Vector4 ToVector4(this VuVector4F vector)
        {
            return new Vector4(vector.x, vector.y, vector.z, vector.w);
        }

        public static VuVector4F ToVuVector4(this Vector4 vector)
        {
            return new VuVector4F(vector.x, vector.y, vector.z, vector.w);
        }

        /// <summary>
        /// Unity's TRS applies scale first, then rotation, then translation by Position.
        /// </summary>
        public static Matrix4x4 ToMatrix4x4(this Pose pose)
        {
            return Matrix4x4.TRS(pose.Position, pose.Rotation, pose.Scale);
        }
    }
}
