/*
 * Converts poses, bounds, status values and textures between the native engine's conventions and
 * Unity's. Native positions and bounds centers have their z negated, and rotations have their x
 * and y negated, which mirrors across the xy plane and so switches handedness; conversions out to
 * native apply the same flip. Helpers at the observer level add a correction per type: model and
 * area targets turn 180° about up, other targets 90° about left, and anchors and device poses are
 * not turned. Device poses get a screen orientation rotation, but only on the way in.
 */
using Vuforia.Internal.Utility.ExtensionMethods;
using Vuforia.Utility.ExtensionMethods;
using UnityEngine;

namespace Vuforia.Internal.NativeBridge
{
    internal static class NativeToUnityConversionUtil
    {
        /// <summary>
        /// Each listed type is cast to its concrete interface to reach StatusInfo; marker groups
        /// report UNKNOWN, and any type not listed falls through to the exception.
        /// </summary>
        public static StatusInfo ConvertNativeStatusInfoToUnity(this IVuObservation observation)
        {
            switch (observation.ObservationType)
            {
                case VuObservationType.ANCHOR:
                    return ((IVuAnchorObservation)observation).StatusInfo.ToStatusInfo();
                case VuObservationType.AREA_TARGET:
                    return ((IVuAreaTargetObservation)observation).StatusInfo.ToStatusInfo();
                case VuObservationType.CYLINDER_TARGET:
                    return ((IVuCylinderTargetObservation)observation).StatusInfo.ToStatusInfo();
                case VuObservationType.DEVICE_POSE:
                    return ((IVuDevicePoseObservation)observation).StatusInfo.ToStatusInfo();
                case VuObservationType.IMAGE_TARGET:
                    return ((IVuImageTargetObservation)observation).StatusInfo.ToStatusInfo();
                case VuObservationType.MODEL_TARGET:
                    return ((IVuModelTargetObservation)observation).StatusInfo.ToStatusInfo();
                case VuObservationType.MULTI_TARGET:
                    return ((IVuMultiTargetObservation)observation).StatusInfo.ToStatusInfo();
                case VuObservationType.VUMARK:
                    return ((IVuMarkObservation)observation).StatusInfo.ToStatusInfo();
                case VuObservationType.MARKER_GROUP:
                    return StatusInfo.UNKNOWN;
            }

            throw new System.Exception("No status info available for observation type " +
                                       observation.ObservationType);
        }

        public static Core.Pose ConvertNativePoseMatrixToUnityPose(this VuMatrix44F vuMatrix44F)
        {
            // The native matrix is read as columns (see VuMatrix44FToMatrix4x4), so column 3 holds
            // the translation and columns 0 to 2 hold the scaled basis.
            Matrix4x4 poseMatrix = VuMatrix44FToMatrix4x4(vuMatrix44F);

            Vector3 position = GetTargetPosition(poseMatrix);
            Quaternion rotation = GetTargetRotation(poseMatrix);
            // Scale is the length of each basis column, e.g. a column of length 2 gives scale 2 on
            // that axis.
            Vector3 scale = GetTargetScale(poseMatrix);

            return new Core.Pose(position, rotation, scale);
        }

        public static VuMatrix44F ConvertUnityPoseToNativePoseMatrix(this Core.Pose pose)
        {
            Vector3 position = pose.Position;
            // Negating z moves the position into native coordinates, the inverse of
            // GetTargetPosition.
            position.Scale(new Vector3(1f, 1f, -1f));

            Quaternion rotation = pose.Rotation;
            // Vuforia expects a normalized orientation quaternion
            rotation.Normalize();
            // Negating x and y mirrors the rotation to match the z flip of the position: a
            // rotation about z keeps its angle, while one about x or y reverses direction.
            rotation = new Quaternion(-rotation.x, -rotation.y, rotation.z, rotation.w);
            Vector3 scale = pose.Scale;

            // Matrix4x4.TRS applies scale, then rotation, then translation.
            return Matrix4x4ToVuMatrix44f(Matrix4x4.TRS(position, rotation, scale));
        }

        public static Core.Pose ConvertNativePoseMatrixToObserverPose(
            VuMatrix44F nativePose, VuObservationType observationType)
        {
            Core.Pose pose = ConvertNativePoseMatrixToUnityPose(nativePose);
            // Branch order: model and area targets first, then every type other than anchor and
            // device pose, then device pose; anchors pass through with only the coordinate flip.
            if (observationType == VuObservationType.MODEL_TARGET
                || observationType == VuObservationType.AREA_TARGET)
            {
                pose.Rotate(180f, Vector3.up);
            }
            else if (observationType != VuObservationType.ANCHOR
                     && observationType != VuObservationType.DEVICE_POSE)
            {
                pose.Rotate(90f, Vector3.left);
            }
            else if (observationType == VuObservationType.DEVICE_POSE)
            {
                // The angle is the rotation from the current screen orientation to LandscapeLeft,
                // as RotateToOrientation computes it, applied about forward.
                var deviceRotation = VuforiaRuntimeUtilities.ScreenOrientation.RotateToOrientation(
                    ScreenOrientation.LandscapeLeft);

                pose.Rotate(deviceRotation, Vector3.forward);
            }

            return pose;
        }

        public static VuMatrix44F ConvertUnityObserverPoseToNativePoseMatrix(Core.Pose pose
            , VuObservationType observationType)
        {
            Core.Pose nativePose = pose;
            // Mirrors ConvertNativePoseMatrixToObserverPose with negated angles before the
            // coordinate flip; unlike that method, device poses get no screen orientation rotation
            // here.
            if (observationType == VuObservationType.MODEL_TARGET
                || observationType == VuObservationType.AREA_TARGET)
            {
                nativePose.Rotate(-180f, Vector3.up);
            }
            else if (observationType != VuObservationType.DEVICE_POSE
                     && observationType != VuObservationType.ANCHOR)
            {
                nativePose.Rotate(-90f, Vector3.left);
            }

            return ConvertUnityPoseToNativePoseMatrix(nativePose);
        }

        private static Vector3 GetTargetScale(Matrix4x4 poseMatrix)
        {
            return new Vector3(
                poseMatrix.GetColumn(0).magnitude,
                poseMatrix.GetColumn(1).magnitude,
                poseMatrix.GetColumn(2).magnitude);
        }

        private static Quaternion GetTargetRotation(Matrix4x4 poseMatrix)
        {
            // LookRotation takes column 2 as forward and column 1 as up, so only their directions
            // matter and scale does not affect the result; negating x and y then mirrors the
            // result into Unity's handedness.
            Quaternion rotation = Quaternion.LookRotation(poseMatrix.GetColumn(2), poseMatrix.GetColumn(1));
            return new Quaternion(rotation.x * -1.0f, rotation.y * -1.0f, rotation.z, rotation.w);
        }

        private static Vector3 GetTargetPosition(Matrix4x4 poseMatrix)
        {
            // position is a Vector4; the Vector3 argument converts with w set to 0, which does not
            // matter because w is dropped when a Vector3 is returned.
            var position = poseMatrix.GetColumn(3);
            position.Scale(new Vector3(1f, 1f, -1f));
            return position;
        }

        public static Matrix4x4 VuMatrix44FToMatrix4x4(VuMatrix44F matrix)
        {
            // Each run of four native elements becomes one column of the Unity matrix, so m12 to
            // m14 land in the translation column.
            return new Matrix4x4(
                new Vector4(matrix.m0, matrix.m1, matrix.m2, matrix.m3),
                new Vector4(matrix.m4, matrix.m5, matrix.m6, matrix.m7),
                new Vector4(matrix.m8, matrix.m9, matrix.m10, matrix.m11),
                new Vector4(matrix.m12, matrix.m13, matrix.m14, matrix.m15));
        }

        public static VuMatrix44F Matrix4x4ToVuMatrix44f(Matrix4x4 matrix4X4)
        {
            // Unity's single-index accessor is column-major, so index i maps back to element mi,
            // and this method inverts VuMatrix44FToMatrix4x4.
            return new VuMatrix44F()
            {
                m0 = matrix4X4[0],
                m1 = matrix4X4[1],
                m2 = matrix4X4[2],
                m3 = matrix4X4[3],
                m4 = matrix4X4[4],
                m5 = matrix4X4[5],
                m6 = matrix4X4[6],
                m7 = matrix4X4[7],
                m8 = matrix4X4[8],
                m9 = matrix4X4[9],
                m10 = matrix4X4[10],
                m11 = matrix4X4[11],
                m12 = matrix4X4[12],
                m13 = matrix4X4[13],
                m14 = matrix4X4[14],
                m15 = matrix4X4[15],
            };
        }

        public static Matrix4x4 RemoveDeviceOrientationRotation(this Matrix4x4 projectionMatrix, ScreenOrientation orientation)
        {
            // Builds a rotation in the xy plane, [cos −sin; sin cos]; e.g. for 90° it sets m00 =
            // m11 = 0, m10 = 1 and m01 = −1.
            float angle = orientation.RotateToOrientation(ScreenOrientation.LandscapeLeft) * Mathf.Deg2Rad;
            Matrix4x4 matrix = Matrix4x4.identity;
            matrix.m00 = matrix.m11 = Mathf.Cos(angle);
            matrix.m10 = Mathf.Sin(angle);
            matrix.m01 = -1 * matrix.m10;

            // Multiplying on the right applies this rotation to coordinates before the projection.
            return projectionMatrix * matrix;
        }

        public static Bounds ConvertNativeAABBToUnityBounds(this VuAABB aabb)
        {
            Vector3 center = aabb.center.ToVector3();
            // Native extent is a half-size while Bounds takes the full size, so the extent is
            // doubled.
            center.z = -center.z;

            return new Bounds(center, aabb.extent.ToVector3() * 2);
        }

        public static VuAABB ConvertUnityBoundsToNativeAABB(Bounds bounds)
        {
            Vector3 center = bounds.center;
            center.z = -center.z;

            // Bounds.extents is half of the size, which matches the native extent.
            return new VuAABB
            {
                center = center.ToVuVector3(),
                extent = bounds.extents.ToVuVector3()
            };
        }

        public static Bounds ConvertNativeAABBToObserverBounds(this VuAABB aabb, VuObserverType observerType)
        {
            var bounds = ConvertNativeAABBToUnityBounds(aabb);
            var centerPosition = bounds.center;

            if (observerType == VuObserverType.AREA_TARGET ||
                observerType == VuObserverType.MODEL_TARGET)
            {
                // Only the center is rotated and the size passes through unchanged, e.g. a box of
                // size (1,2,3) turned 90° about left keeps size (1,2,3).
                centerPosition = Quaternion.AngleAxis(180, Vector3.up) * bounds.center;
            }
            else if (observerType != VuObserverType.ANCHOR &&
                     observerType != VuObserverType.DEVICE_POSE)
            {
                centerPosition = Quaternion.AngleAxis(90, Vector3.left) * bounds.center;
            }

            return new Bounds(centerPosition, bounds.size);
        }

        public static VuAABB ConvertUnityObserverBoundsToNativeAABB(Bounds bounds, VuObserverType observerType)
        {
            var centerPosition = bounds.center;

            if (observerType == VuObserverType.AREA_TARGET
                || observerType == VuObserverType.MODEL_TARGET)
            {
                // Uses the negated angles of ConvertNativeAABBToObserverBounds, then
                // ConvertUnityBoundsToNativeAABB flips z.
                centerPosition = Quaternion.AngleAxis(-180, Vector3.up) * bounds.center;
            }
            else if (observerType != VuObserverType.ANCHOR &&
                     observerType != VuObserverType.DEVICE_POSE)
            {
                centerPosition = Quaternion.AngleAxis(-90, Vector3.left) * bounds.center;
            }

            return ConvertUnityBoundsToNativeAABB(new Bounds(centerPosition, bounds.size));
        }

        public static byte[] ConvertTextureToNativePixelBuffer(Texture2D texture)
        {
            VuImagePixelFormat imagePixelFormat = texture.format.ToVuImagePixelFormat();
            // Only textures whose format maps to RGB888 or RGBA8888 are copied; any other format
            // logs an error and returns null, so callers must handle null.
            if (imagePixelFormat != VuImagePixelFormat.RGB888 
                && imagePixelFormat != VuImagePixelFormat.RGB888 
                && imagePixelFormat != VuImagePixelFormat.RGBA8888)
            {
                Utility.Log.Error("Error: Unsupported image pixel format provided.");
                return null;
            }

            int bytesPerPixel = imagePixelFormat.GetBytesPerPixel();
            byte[] rawTextureBytes = texture.GetRawTextureData();
            Vector2Int imageSize = new Vector2Int(texture.width, texture.height);
            // Assumes tightly packed rows; e.g. a 4x2 RGBA texture gives 4*2*4 = 32 bytes in rows
            // of 16 bytes.
            int bufferSize = imageSize.x * imageSize.y * bytesPerPixel;
            int pixelRowWidth = imageSize.x * bytesPerPixel;

            byte[] buffer = new byte[bufferSize];
            // Destination row r takes source row height−1−r; in the 4x2 example, row 0 copies
            // source bytes 16 to 31 and row 1 copies bytes 0 to 15.
            for (int row = 0; row < imageSize.y; row++)
            {
                // Flip the pixel rows to reverse the orientation of the texture
                for (int pixelByteOffset = 0; pixelByteOffset < pixelRowWidth; pixelByteOffset++)
                    buffer[(row * pixelRowWidth) + pixelByteOffset] =
                        rawTextureBytes[bufferSize - ((row + 1) * pixelRowWidth) + pixelByteOffset];
            }

            return buffer;
        }
    }
}
