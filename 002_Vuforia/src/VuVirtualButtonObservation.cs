/*
 * Reads a virtual button observation's state from the engine and keeps it on the managed
 * observation. The info struct uses the same layout the native getter fills, and its Create turns
 * a FAILED call into an exception. The observation reads it through GetStructValue only when Info
 * is first used, and unregistering drops that copy.
 */
using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// State of a virtual button, filled directly by vuVirtualButtonObservationGetInfo.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct VuVirtualButtonObservationInfo
    {
        public VuVirtualButtonState state;

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuVirtualButtonObservationGetInfo(IntPtr observation, out VuVirtualButtonObservationInfo info);

        internal static VuVirtualButtonObservationInfo Create(IntPtr observationHandle)
        {
            // Only FAILED throws; any other result returns the struct as the engine filled it.
            if (vuVirtualButtonObservationGetInfo(observationHandle, out var info) == VuResult.FAILED)
                throw new Exception("Failed to retrieve virtual button info");

            return info;
        }
    }

    internal class VuVirtualButtonObservation : VuObservation, IVuVirtualButtonObservation
    {
        /// <summary>
        /// Cached after the first read and cleared on unregister.
        /// </summary>
        private VuVirtualButtonObservationInfo? mInfo;
        public VuVirtualButtonObservationInfo Info =>
            GetStructValue(ref mInfo, VuVirtualButtonObservationInfo.Create);

        public override void UnregisterObservation()
        {
            // Clearing the cache first means a later read of Info asks the engine again instead of
            // returning the old state.
            mInfo = null;
            base.UnregisterObservation();
        }

        internal VuVirtualButtonObservation()
        {
        }
    }
}
