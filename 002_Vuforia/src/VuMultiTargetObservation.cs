/*
 * Exposes a multi target observation: its status info and its target info. Both are read from the
 * native observation through nullable fields that are handed by ref to the base class helpers.
 * VuMultiTargetObservationTargetInfo.Create fills a raw native struct and copies its two strings
 * into managed ones. UnregisterObservation clears both fields before the base class unregisters.
 */
using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    internal struct VuMultiTargetObservationTargetInfo
    {
        public string uniqueId;
        public string name;
        public VuVector3F size;
        public VuAABB bbox;
        public VuMatrix44F poseOffset;

        /// <summary>
        /// Raw layout filled by vuMultiTargetObservationGetTargetInfo; the strings are copied in
        /// Create.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct Internal
        {
            /// <summary>
            /// These fields must keep this order and these types, because the native function
            /// writes them by position. The two IntPtr fields point at native strings.
            /// </summary>
            public IntPtr uniqueId;
            public IntPtr name;
            public VuVector3F size;
            public VuAABB bbox;
            public VuMatrix44F poseOffset;
        }

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuMultiTargetObservationGetTargetInfo(IntPtr observation, out Internal targetInfo);

        internal static VuMultiTargetObservationTargetInfo Create(IntPtr observationHandle)
        {
            // Only FAILED throws. The strings are copied right away, so the result keeps no native
            // pointers, and a null pointer becomes a null string.
            if (vuMultiTargetObservationGetTargetInfo(observationHandle, out var info) == VuResult.FAILED)
                throw new Exception("Failed to retrieve multi target info");

            return new VuMultiTargetObservationTargetInfo
            {
                uniqueId = Marshal.PtrToStringAnsi(info.uniqueId),
                name = Marshal.PtrToStringAnsi(info.name),
                size = info.size,
                bbox = info.bbox,
                poseOffset = info.poseOffset
            };
        }
    }

    internal class VuMultiTargetObservation : VuObservationWithPose, IVuMultiTargetObservation
    {
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuMultiTargetObservationGetStatusInfo(IntPtr observation,
            out VuMultiTargetObservationStatusInfo statusInfo);

        private VuMultiTargetObservationStatusInfo? mStatusInfo;
        public VuMultiTargetObservationStatusInfo StatusInfo =>
            GetEnumValue(ref mStatusInfo, vuMultiTargetObservationGetStatusInfo);

        private VuMultiTargetObservationTargetInfo? mTargetInfo;
        public VuMultiTargetObservationTargetInfo TargetInfo =>
            GetStructValue(ref mTargetInfo, VuMultiTargetObservationTargetInfo.Create);

        public override void UnregisterObservation()
        {
            // Both fields are cleared first, so no value held for the unregistered observation
            // outlives it.
            mStatusInfo = null;
            mTargetInfo = null;
            base.UnregisterObservation();
        }

        internal VuMultiTargetObservation()
        {
        }
    }
}
