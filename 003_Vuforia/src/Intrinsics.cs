using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// Gets the intrinsic camera parameters as determined by Vuforia.
    /// </summary>
    public class Intrinsics
    {
        /// <summary>
        /// Dimensions of the window on the image frame from which the intrinsics were calculated.
        /// </summary>
        public Vector2 Size { get; }

        /// <summary>
        /// Information about the distortion present in the image.
        /// </summary>
        public DistortionMode DistortionMode { get; }

        /// <summary>
        /// The focal distances of X-axis and Y-axis, expressed in pixels.
        /// </summary>
        public Vector2 FocalLength { get; }

        /// <summary>
        /// The optical centers of X-axis and Y-axis, expressed in pixels.
        /// </summary>
        public Vector2 PrincipalPoint { get; }

        /// <summary>
        /// The field of view along the X-axis and Y-axis, expressed in degrees.
        /// </summary>
        public Vector2 FieldOfViewInDeg { get; }

        /// <summary>
        /// The parameters used to correct for distortion in the view of this camera.
        /// </summary>
        public float[] DistortionParameters { get; }

        public Intrinsics(Vector2 size, DistortionMode distortionMode, Vector2 focalLength,
            Vector2 principalPoint, Vector2 fieldOfViewInDeg, float[] distortionParameters)
        {
            Size = size;
            DistortionMode = distortionMode;
            FocalLength = focalLength;
            PrincipalPoint = principalPoint;
            FieldOfViewInDeg = fieldOfViewInDeg;
            DistortionParameters = distortionParameters;
        }
        
        /// <summary>
        /// The native distortion parameters are flattened into a fresh array of exactly eight
        /// values, m0 through m7 in order.
        /// </summary>
        internal Intrinsics(IVuCameraIntrinsics vuCameraIntrinsics)
        {
            Size = Internal.Utility.ExtensionMethods.MathExtensions.ToVector2(vuCameraIntrinsics.Size);
            DistortionMode = (DistortionMode)vuCameraIntrinsics.DistortionMode;
            FocalLength = Internal.Utility.ExtensionMethods.MathExtensions.ToVector2(vuCameraIntrinsics.FocalLength);
            PrincipalPoint = Internal.Utility.ExtensionMethods.MathExtensions.ToVector2(vuCameraIntrinsics.PrincipalPoint);
            FieldOfViewInDeg = Internal.Utility.ExtensionMethods.MathExtensions.ToVector2(vuCameraIntrinsics.GetCameraIntrinsicsGetFov());
            var vuParameters = vuCameraIntrinsics.DistortionParameters;
            DistortionParameters = new[]
            {
                vuParameters.m0, vuParameters.m1, vuParameters.m2, vuParameters.m3,
                vuParameters.m4, vuParameters.m5, vuParameters.m6, vuParameters.m7
            };
        }
    }
}
