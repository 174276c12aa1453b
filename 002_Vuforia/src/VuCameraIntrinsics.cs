using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Camera intrinsics of a state's frame. The values are copied out by vuStateGetCameraIntrinsics
    /// and kept here; only the field of view is computed natively.
    /// </summary>
    internal class VuCameraIntrinsics : IVuCameraIntrinsics
    {
        /// <summary>
        /// Layout of the native VuCameraIntrinsics struct, filled by vuStateGetCameraIntrinsics and
        /// passed as const VuCameraIntrinsics* to vuCameraIntrinsicsGetFov.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct Internal
        {
            public VuVector2F size;
            public VuVector2F focalLength;
            public VuVector2F principalPoint;
            public VuCameraDistortionMode distortionMode;
            public VuVector8F distortionParameters;
        }

        #region Fields

        private Internal mIntrinsics;

        #endregion

        #region Properties

        public VuVector2F Size => mIntrinsics.size;

        public VuVector2F FocalLength => mIntrinsics.focalLength;

        public VuVector2F PrincipalPoint => mIntrinsics.principalPoint;

        public VuCameraDistortionMode DistortionMode => mIntrinsics.distortionMode;

        public VuVector8F DistortionParameters => mIntrinsics.distortionParameters;

        #endregion

        #region Constructor

        internal VuCameraIntrinsics(Internal intrinsics)
        {
            mIntrinsics = intrinsics;
        }

        #endregion

        #region Public methods

        public VuVector2F GetCameraIntrinsicsGetFov()
        {
            return vuCameraIntrinsicsGetFov(ref mIntrinsics);
        }

        #endregion

        #region Native functions

        /// <summary>
        /// Returns the field of view in degrees by value (two floats).
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuVector2F vuCameraIntrinsicsGetFov([In] ref Internal cameraIntrinsics);

        #endregion
    }
}
