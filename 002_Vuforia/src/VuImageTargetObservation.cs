/*
 * Reads the status and target data of a native image target observation. The target info comes
 * from one native call into a raw struct whose string pointers are copied into managed strings
 * before the struct is returned. The observation keeps both the status and the target info after
 * the first read and clears them together on unregister, before the base class runs.
 */
using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Managed copy of the target info; its strings are managed copies, so it stays usable after
    /// the native observation is gone.
    /// </summary>
    internal struct VuImageTargetObservationTargetInfo
    {
        public string uniqueId;
        public string name;
        public VuVector2F size;
        public VuAABB bbox;
        public VuMatrix44F poseOffset;

        /// <summary>
        /// Raw layout filled by vuImageTargetObservationGetTargetInfo; the strings stay owned by
        /// the native observation and are copied in Create.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct Internal
        {
            /// <summary>
            /// Pointers rather than string fields, so the marshaller does not try to free strings
            /// the native observation still holds when the out struct is converted.
            /// </summary>
            public IntPtr uniqueId;
            public IntPtr name;
            public VuVector2F size;
            public VuAABB bbox;
            public VuMatrix44F poseOffset;
        }

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuImageTargetObservationGetTargetInfo(IntPtr observation, out Internal targetInfo);

        internal static VuImageTargetObservationTargetInfo Create(IntPtr observationHandle)
        {
            // Only FAILED throws; any other non-success result still reaches the copy below.
            if (vuImageTargetObservationGetTargetInfo(observationHandle, out var info) == VuResult.FAILED)
                throw new Exception("Failed to retrieve image target info");

            // Marshal.PtrToStringAnsi returns null for a null pointer, so uniqueId or name can be
            // null.
            return new VuImageTargetObservationTargetInfo
            {
                uniqueId = Marshal.PtrToStringAnsi(info.uniqueId),
                name = Marshal.PtrToStringAnsi(info.name),
                size = info.size,
                bbox = info.bbox,
                poseOffset = info.poseOffset
            };
        }
    }

    internal class VuImageTargetObservation : VuObservationWithPose, IVuImageTargetObservation
    {
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuImageTargetObservationGetStatusInfo(IntPtr observation,
            out VuImageTargetObservationStatusInfo statusInfo);

        /// <summary>
        /// Cached after the first read and cleared on unregister.
        /// </summary>
        private VuImageTargetObservationStatusInfo? mStatusInfo;
        public VuImageTargetObservationStatusInfo StatusInfo =>
            GetEnumValue(ref mStatusInfo, vuImageTargetObservationGetStatusInfo);

        /// <summary>
        /// Stored the same way as mStatusInfo: filled by Create on first read.
        /// </summary>
        private VuImageTargetObservationTargetInfo? mTargetInfo;
        public VuImageTargetObservationTargetInfo TargetInfo =>
            GetStructValue(ref mTargetInfo, VuImageTargetObservationTargetInfo.Create);

        public override void UnregisterObservation()
        {
            mStatusInfo = null;
            mTargetInfo = null;
            base.UnregisterObservation();
        }

        internal VuImageTargetObservation()
        {
        }
    }
}
