/*
 * Exposes the data of one cylinder target observation. The target info struct copies its strings
 * out of native memory in Create. The observation class reads status and target info through
 * helpers of its pose-observation base and holds each value in a nullable field, which
 * UnregisterObservation clears before the base unregisters.
 */
using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    internal struct VuCylinderTargetObservationTargetInfo
    {
        public string uniqueId;
        public string name;
        public float sideLength;
        public float topDiameter;
        public float bottomDiameter;
        public VuAABB bbox;
        public VuMatrix44F poseOffset;

        /// <summary>
        /// Raw layout filled by vuCylinderTargetObservationGetTargetInfo; the strings are copied in
        /// Create.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct Internal
        {
            public IntPtr uniqueId;
            public IntPtr name;
            public float sideLength;
            public float topDiameter;
            public float bottomDiameter;
            public VuAABB bbox;
            public VuMatrix44F poseOffset;
        }

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCylinderTargetObservationGetTargetInfo(IntPtr observation, out Internal targetInfo);

        /// <summary>
        /// A failed native read throws. On success both string pointers are copied into managed
        /// strings before returning, so the struct holds no native pointers.
        /// </summary>
        internal static VuCylinderTargetObservationTargetInfo Create(IntPtr observationHandle)
        {
            if (vuCylinderTargetObservationGetTargetInfo(observationHandle, out var info) == VuResult.FAILED)
                throw new Exception("Failed to retrieve cylinder target info");

            return new VuCylinderTargetObservationTargetInfo
            {
                uniqueId = Marshal.PtrToStringAnsi(info.uniqueId),
                name = Marshal.PtrToStringAnsi(info.name),
                sideLength = info.sideLength,
                topDiameter = info.topDiameter,
                bottomDiameter = info.bottomDiameter,
                bbox = info.bbox,
                poseOffset = info.poseOffset
            };
        }
    }

    internal class VuCylinderTargetObservation : VuObservationWithPose, IVuCylinderTargetObservation
    {
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCylinderTargetObservationGetStatusInfo(IntPtr observation,
            out VuCylinderTargetObservationStatusInfo statusInfo);

        /// <summary>
        /// Passed by ref to the base helper together with the native getter; UnregisterObservation
        /// resets it to null.
        /// </summary>
        private VuCylinderTargetObservationStatusInfo? mStatusInfo;
        public VuCylinderTargetObservationStatusInfo StatusInfo =>
            GetEnumValue(ref mStatusInfo, vuCylinderTargetObservationGetStatusInfo);

        private VuCylinderTargetObservationTargetInfo? mTargetInfo;
        /// <summary>
        /// Handled like the status field, but the helper is given Create so the strings are copied.
        /// </summary>
        public VuCylinderTargetObservationTargetInfo TargetInfo =>
            GetStructValue(ref mTargetInfo, VuCylinderTargetObservationTargetInfo.Create);

        public override void UnregisterObservation()
        {
            // Both values are cleared before the base call, so nothing read for the previous
            // observation carries over to the next use of this object.
            mStatusInfo = null;
            mTargetInfo = null;
            base.UnregisterObservation();
        }

        internal VuCylinderTargetObservation()
        {
        }
    }
}
