/*
 * Reads the lighting estimate of a native illumination observation.
 * VuIlluminationObservationInfo.Create fills the whole struct in one native call and throws on a
 * FAILED result, while VuIlluminationObservation stores the first result in a nullable field until
 * UnregisterObservation clears it.
 */
using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Lighting estimate, filled directly by vuIlluminationObservationGetInfo.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct VuIlluminationObservationInfo
    {
        /// <summary>
        /// Field order and types must mirror the native struct, because the native call writes
        /// straight into this memory.
        /// </summary>
        public float ambientIntensity;
        public float ambientColorTemperature;
        public float intensityCorrection;
        public VuVector4F colorCorrection;

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuIlluminationObservationGetInfo(IntPtr observation, out VuIlluminationObservationInfo info);

        internal static VuIlluminationObservationInfo Create(IntPtr observationHandle)
        {
            // Only FAILED throws; any other result returns info as the native call left it.
            if (vuIlluminationObservationGetInfo(observationHandle, out var info) == VuResult.FAILED)
                throw new Exception("Failed to retrieve illumination info");

            return info;
        }
    }

    internal class VuIlluminationObservation : VuObservation, IVuIlluminationObservation
    {
        /// <summary>
        /// Cached after the first read and cleared on unregister.
        /// </summary>
        private VuIlluminationObservationInfo? mInfo;
        public VuIlluminationObservationInfo Info =>
            GetStructValue(ref mInfo, VuIlluminationObservationInfo.Create);

        public override void UnregisterObservation()
        {
            mInfo = null;
            base.UnregisterObservation();
        }

        internal VuIlluminationObservation()
        {
        }
    }
}
