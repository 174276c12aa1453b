using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Base of the observations that carry a pose. The pose info is read once per registration and
    /// cached until the observation is unregistered.
    /// </summary>
    internal abstract class VuObservationWithPose : VuObservation, IVuObservationWithPose
    {
        #region Fields

        private VuPoseInfo? mPoseInfo;

        #endregion

        #region Properties

        public VuPoseInfo PoseInfo => GetStructValue(ref mPoseInfo, GetPoseInfo);

        #endregion

        #region Public methods

        /// <summary>
        /// Drops the cached pose before the base clears the handle, so a reused wrapper reads the
        /// pose of its next observation.
        /// </summary>
        public override void UnregisterObservation()
        {
            mPoseInfo = null;
            base.UnregisterObservation();
        }

        #endregion

        #region Private methods

        private static VuPoseInfo GetPoseInfo(IntPtr nativeHandle)
        {
            return ValueAccessUtils.GetStructValue<VuPoseInfo>(nativeHandle, vuObservationGetPoseInfo);
        }

        #endregion

        #region Native functions

        /// <summary>
        /// Fills a VuPoseInfo: an int32 pose status followed by 16 floats.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuObservationGetPoseInfo(IntPtr observation, out VuPoseInfo poseInfo);

        #endregion
    }
}
