using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// The decoded barcode of an observation: its type, its text and its four corners in the
    /// camera image.
    /// </summary>
    internal struct VuBarcodeObservationInstanceInfo
    {
        public VuBarcodeType type;
        public string buffer;
        public VuVector2F[] vertices;

        /// <summary>
        /// Raw layout filled by vuBarcodeObservationGetInstanceInfo: the type, a null-terminated
        /// text owned by the observation, then four corners inline.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct Internal
        {
            public VuBarcodeType type;
            public IntPtr buffer;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public VuVector2F[] vertices;
        }

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuBarcodeObservationGetInstanceInfo(IntPtr observation, out Internal instanceInfo);

        internal static VuBarcodeObservationInstanceInfo Create(IntPtr observationHandle)
        {
            if (vuBarcodeObservationGetInstanceInfo(observationHandle, out var info) == VuResult.FAILED)
                throw new Exception("Failed to retrieve barcode instance info");

            return new VuBarcodeObservationInstanceInfo
            {
                type = info.type,
                buffer = Marshal.PtrToStringAnsi(info.buffer),
                vertices = info.vertices
            };
        }
    }

    internal class VuBarcodeObservation : VuObservation, IVuBarcodeObservation
    {
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuBarcodeObservationGetInfo(IntPtr observation, out VuBarcodeObservationInfo info);

        /// <summary>
        /// Both infos are cached after the first read and cleared on unregister.
        /// </summary>
        private VuBarcodeObservationInfo? mInfo;
        public VuBarcodeObservationInfo Info => GetStructValue(ref mInfo, GetInfo);

        private VuBarcodeObservationInstanceInfo? mInstanceInfo;
        public VuBarcodeObservationInstanceInfo InstanceInfo =>
            GetStructValue(ref mInstanceInfo, VuBarcodeObservationInstanceInfo.Create);

        public override void UnregisterObservation()
        {
            mInfo = null;
            mInstanceInfo = null;
            base.UnregisterObservation();
        }

        internal VuBarcodeObservation()
        {
        }

        private static VuBarcodeObservationInfo GetInfo(IntPtr nativeHandle)
        {
            return ValueAccessUtils.GetStructValue<VuBarcodeObservationInfo>(nativeHandle, vuBarcodeObservationGetInfo);
        }
    }
}
