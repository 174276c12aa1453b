using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// Reads camera properties out of an inverse projection matrix. Points come back in the
    /// camera's transform space, where the view looks along +Z; the projection itself uses
    /// Unity's convention of a camera looking along -Z.
    /// </summary>
    internal static class CameraConfigurationUtility
    {
        /// <summary>
        /// The video background sits this share of the way to the far clip plane, so it is never
        /// clipped by it.
        /// </summary>
        const float MAX_DEPTH_SHARE_OF_FAR_PLANE = 0.95f;

        /// <summary>
        /// The horizontal field of view in degrees: the angle between the rays through the left
        /// and the right edge of the view, on its centre row.
        /// </summary>
        public static float ExtractHorizontalCameraFoV(Matrix4x4 inverseProjectionMatrix)
        {
            return AngleBetweenRays(inverseProjectionMatrix, new Vector3(-1f, 0f, 1f), new Vector3(1f, 0f, 1f));
        }

        /// <summary>
        /// The vertical field of view in degrees, between the bottom and top edge rays.
        /// </summary>
        public static float ExtractVerticalCameraFoV(Matrix4x4 inverseProjectionMatrix)
        {
            return AngleBetweenRays(inverseProjectionMatrix, new Vector3(0f, -1f, 1f), new Vector3(0f, 1f, 1f));
        }

        /// <summary>
        /// The ray through the centre of the view: from its point on the near plane to its point
        /// on the far plane. An off-center projection gives a ray that is not the camera's forward.
        /// </summary>
        public static void ExtractCenterEyeRay(Matrix4x4 inverseProjectionMatrix, out Vector3 from, out Vector3 to)
        {
            from = Unproject(inverseProjectionMatrix, new Vector3(0f, 0f, -1f));
            to = Unproject(inverseProjectionMatrix, new Vector3(0f, 0f, 1f));
        }

        /// <summary>
        /// The distance in front of the camera at which the video background is placed.
        /// </summary>
        public static float GetMaxDepthForVideoBackground(Matrix4x4 inverseProjectionMatrix)
        {
            return Unproject(inverseProjectionMatrix, new Vector3(0f, 0f, 1f)).z * MAX_DEPTH_SHARE_OF_FAR_PLANE;
        }

        static float AngleBetweenRays(Matrix4x4 inverseProjectionMatrix, Vector3 ndcA, Vector3 ndcB)
        {
            return Vector3.Angle(Unproject(inverseProjectionMatrix, ndcA), Unproject(inverseProjectionMatrix, ndcB));
        }

        /// <summary>
        /// Maps a point in normalized device coordinates to camera transform space (z flipped to
        /// point forward).
        /// </summary>
        static Vector3 Unproject(Matrix4x4 inverseProjectionMatrix, Vector3 ndc)
        {
            var point = inverseProjectionMatrix.MultiplyPoint(ndc);
            return new Vector3(point.x, point.y, -point.z);
        }
    }
}
