namespace Vuforia
{
    /// <summary>
    /// Intrinsic calibration of the camera that took a frame, in pixels of the camera image.
    /// </summary>
    internal interface IVuCameraIntrinsics
    {
        VuVector2F Size { get; }
        VuVector2F FocalLength { get; }
        VuVector2F PrincipalPoint { get; }
        VuCameraDistortionMode DistortionMode { get; }
        VuVector8F DistortionParameters { get; }

        /// <summary>
        /// Horizontal and vertical field of view in degrees.
        /// </summary>
        VuVector2F GetCameraIntrinsicsGetFov();
    }
}
