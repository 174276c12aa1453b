using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Runtime information of a VuMark observation, filled directly by vuVuMarkObservationGetInfo.
    /// The id tells apart the instances detected from one template.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct VuVuMarkObservationInfo
    {
        public int id;

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuVuMarkObservationGetInfo(IntPtr observation, out VuVuMarkObservationInfo info);

        internal static VuVuMarkObservationInfo Create(IntPtr observationHandle)
        {
            if (vuVuMarkObservationGetInfo(observationHandle, out var info) == VuResult.FAILED)
                throw new Exception("Failed to retrieve VuMark observation info");

            return info;
        }
    }
}
