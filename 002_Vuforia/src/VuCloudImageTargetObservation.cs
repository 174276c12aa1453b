using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// A target found by a cloud recognition query.
    /// </summary>
    internal struct VuCloudImageTargetObservationTargetInfo
    {
        public string uniqueId;
        public string name;
        public string metadata;
        public int trackingRating;

        /// <summary>
        /// Raw layout filled by vuCloudImageTargetObservationGetTargetInfo; the strings are copied
        /// in Create.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct Internal
        {
            public IntPtr uniqueId;
            public IntPtr name;
            public IntPtr metadata;
            public int trackingRating;
        }

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCloudImageTargetObservationGetTargetInfo(IntPtr observation, out Internal targetInfo);

        internal static VuCloudImageTargetObservationTargetInfo Create(IntPtr observationHandle)
        {
            if (vuCloudImageTargetObservationGetTargetInfo(observationHandle, out var info) == VuResult.FAILED)
                throw new Exception("Failed to retrieve cloud image target info");

            return new VuCloudImageTargetObservationTargetInfo
            {
                uniqueId = Marshal.PtrToStringAnsi(info.uniqueId),
                name = Marshal.PtrToStringAnsi(info.name),
                metadata = Marshal.PtrToStringAnsi(info.metadata),
                trackingRating = info.trackingRating
            };
        }
    }

    /// <summary>
    /// Result of a cloud recognition query. It carries no pose; an image target observer created
    /// from it tracks the target.
    /// </summary>
    internal class VuCloudImageTargetObservation : VuObservation, IVuCloudImageTargetObservation
    {
        private VuCloudImageTargetObservationTargetInfo? mTargetInfo;
        public VuCloudImageTargetObservationTargetInfo TargetInfo =>
            GetStructValue(ref mTargetInfo, VuCloudImageTargetObservationTargetInfo.Create);

        public override void UnregisterObservation()
        {
            mTargetInfo = null;
            base.UnregisterObservation();
        }

        internal VuCloudImageTargetObservation()
        {
        }
    }
}
