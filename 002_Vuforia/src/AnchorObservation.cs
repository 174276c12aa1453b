/*
 * Wraps a native anchor observation handle. The anchor id and status info are read through Vuforia
 * Engine calls on access, via the base class helpers, and held in nullable fields. Those fields
 * are dropped again when the observation is unregistered.
 */
using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    internal struct VuAnchorObservationInfo
    {
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuAnchorObservationGetInfo(IntPtr observation, out VuAnchorObservationInfo info);

        public static VuAnchorObservationInfo Create(IntPtr nativeHandle)
        {
            // Only VuResult.FAILED raises; any other result returns the struct that the native
            // call filled.
            if (vuAnchorObservationGetInfo(nativeHandle, out var info) == VuResult.FAILED)
            {
                throw new Exception("Failed to retrieve Anchor observation info");
            }

            return info;
        }

        public int anchorId;
    }

    internal class VuAnchorObservation : VuObservationWithPose, IVuAnchorObservation
    {
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuAnchorObservationGetStatusInfo(IntPtr observation,
            out VuAnchorObservationStatusInfo statusInfo);


        private VuAnchorObservationStatusInfo? mStatusInfo;
        public VuAnchorObservationStatusInfo StatusInfo =>
            GetEnumValue(ref mStatusInfo, vuAnchorObservationGetStatusInfo);

        private VuAnchorObservationInfo? mInfo;

        /// <summary>
        /// Each read goes through the whole info struct, of which only anchorId is exposed.
        /// </summary>
        public int AnchorId => GetStructValue(ref mInfo, VuAnchorObservationInfo.Create).anchorId;

        public override void UnregisterObservation()
        {
            // Both fields are reset before the base call, so nothing kept from the released
            // observation outlives it.
            mStatusInfo = null;
            mInfo = null;
            base.UnregisterObservation();
        }

        internal VuAnchorObservation()
        {
        }
    }
}
