/*
 * Reads the status, target and state data of a native model target observation. Target info and
 * state info are each fetched by one native call into a raw Internal struct whose string pointers
 * are copied into managed strings, and a FAILED result throws. The observation keeps all three
 * values after their first read and clears them together in UnregisterObservation before the base
 * class runs.
 */
using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Unlike the image target version, size is a 3D vector and the struct also carries the name of
    /// the active guide view.
    /// </summary>
    internal struct VuModelTargetObservationTargetInfo
    {
        public string uniqueId;
        public string name;
        public VuVector3F size;
        public VuAABB bbox;
        /// <summary>
        /// Null when the native pointer is null, because Marshal.PtrToStringAnsi maps a null
        /// pointer to null.
        /// </summary>
        public string activeGuideViewName;
        public VuMatrix44F poseOffset;

        /// <summary>
        /// Raw layout filled by vuModelTargetObservationGetTargetInfo; the strings are copied in
        /// Create.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct Internal
        {
            public IntPtr uniqueId;
            public IntPtr name;
            public VuVector3F size;
            public VuAABB bbox;
            public IntPtr activeGuideViewName;
            /// <summary>
            /// poseOffset comes after activeGuideViewName here, so the field order must match the
            /// native struct exactly.
            /// </summary>
            public VuMatrix44F poseOffset;
        }

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuModelTargetObservationGetTargetInfo(IntPtr observation, out Internal targetInfo);

        internal static VuModelTargetObservationTargetInfo Create(IntPtr observationHandle)
        {
            // Only FAILED throws; any other non-success result still returns the fields as filled.
            if (vuModelTargetObservationGetTargetInfo(observationHandle, out var info) == VuResult.FAILED)
                throw new Exception("Failed to retrieve model target info");

            return new VuModelTargetObservationTargetInfo
            {
                uniqueId = Marshal.PtrToStringAnsi(info.uniqueId),
                name = Marshal.PtrToStringAnsi(info.name),
                size = info.size,
                bbox = info.bbox,
                activeGuideViewName = Marshal.PtrToStringAnsi(info.activeGuideViewName),
                poseOffset = info.poseOffset
            };
        }
    }

    /// <summary>
    /// The model target state the observation was made in.
    /// </summary>
    internal struct VuModelTargetObservationStateInfo
    {
        public string stateName;

        /// <summary>
        /// Raw layout filled by vuModelTargetObservationGetStateInfo.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct Internal
        {
            public IntPtr stateName;
        }

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuModelTargetObservationGetStateInfo(IntPtr observation, out Internal stateInfo);

        internal static VuModelTargetObservationStateInfo Create(IntPtr observationHandle)
        {
            // Same error handling as the target info: only FAILED throws.
            if (vuModelTargetObservationGetStateInfo(observationHandle, out var info) == VuResult.FAILED)
                throw new Exception("Failed to retrieve model target state info");

            return new VuModelTargetObservationStateInfo
            {
                stateName = Marshal.PtrToStringAnsi(info.stateName)
            };
        }
    }

    internal class VuModelTargetObservation : VuObservationWithPose, IVuModelTargetObservation
    {
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuModelTargetObservationGetStatusInfo(IntPtr observation,
            out VuModelTargetObservationStatusInfo statusInfo);

        /// <summary>
        /// Each nullable field acts as a cache, where null means the value has not been read since
        /// the last unregister.
        /// </summary>
        private VuModelTargetObservationStatusInfo? mStatusInfo;
        public VuModelTargetObservationStatusInfo StatusInfo =>
            GetEnumValue(ref mStatusInfo, vuModelTargetObservationGetStatusInfo);

        private VuModelTargetObservationTargetInfo? mTargetInfo;
        public VuModelTargetObservationTargetInfo TargetInfo =>
            GetStructValue(ref mTargetInfo, VuModelTargetObservationTargetInfo.Create);

        /// <summary>
        /// Stored like the target info, so the state name stays the one from the first read until
        /// unregister.
        /// </summary>
        private VuModelTargetObservationStateInfo? mStateInfo;
        public VuModelTargetObservationStateInfo StateInfo =>
            GetStructValue(ref mStateInfo, VuModelTargetObservationStateInfo.Create);

        public override void UnregisterObservation()
        {
            mStatusInfo = null;
            mTargetInfo = null;
            // All three stored values are cleared before the base call, so any later read goes to
            // the native observation again.
            mStateInfo = null;
            base.UnregisterObservation();
        }

        internal VuModelTargetObservation()
        {
        }
    }
}
