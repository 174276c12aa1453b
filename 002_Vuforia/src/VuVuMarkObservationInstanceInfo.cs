using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// The id encoded in a VuMark instance: its raw bytes and, for numeric ids, their value.
    /// </summary>
    internal struct VuVuMarkObservationInstanceInfo
    {
        public VuMarkInstanceIdType dataType;
        public byte[] buffer;
        public ulong numericValue;

        /// <summary>
        /// Raw layout filled by vuVuMarkObservationGetInstanceInfo. buffer points to bufferLength
        /// bytes owned by the observation; they are copied in Create.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct Internal
        {
            public VuMarkInstanceIdType dataType;
            public IntPtr buffer;
            public int bufferLength;
            public ulong numericValue;
        }

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuVuMarkObservationGetInstanceInfo(IntPtr observation, out Internal instanceInfo);

        internal static VuVuMarkObservationInstanceInfo Create(IntPtr observationHandle)
        {
            if (vuVuMarkObservationGetInstanceInfo(observationHandle, out var info) == VuResult.FAILED)
                throw new Exception("Failed to retrieve VuMark instance info");

            var buffer = new byte[info.bufferLength];
            if (info.bufferLength > 0)
                Marshal.Copy(info.buffer, buffer, 0, info.bufferLength);

            return new VuVuMarkObservationInstanceInfo
            {
                dataType = info.dataType,
                buffer = buffer,
                numericValue = info.numericValue
            };
        }
    }
}
