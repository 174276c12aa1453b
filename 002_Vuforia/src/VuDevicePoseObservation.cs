/*
 * Wraps a native device pose observation and adds its status to the pose handling it inherits from
 * VuObservationWithPose. The status is read from the native library only when StatusInfo is first
 * accessed, and UnregisterObservation drops the stored value before the base class runs.
 */
using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    internal class VuDevicePoseObservation : VuObservationWithPose, IVuDevicePoseObservation
    {
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuDevicePoseObservationGetStatusInfo(IntPtr observation,
            out VuDevicePoseObservationStatusInfo statusInfo);

        /// <summary>
        /// Cached after the first read and cleared on unregister.
        /// </summary>
        private VuDevicePoseObservationStatusInfo? mStatusInfo;
        public VuDevicePoseObservationStatusInfo StatusInfo =>
            GetEnumValue(ref mStatusInfo, vuDevicePoseObservationGetStatusInfo);

        public override void UnregisterObservation()
        {
            // Clearing the stored status makes the next StatusInfo read query the native
            // observation again instead of returning the earlier value.
            mStatusInfo = null;
            base.UnregisterObservation();
        }

        internal VuDevicePoseObservation()
        {
        }
    }
}
