/*
 * Forwards playback settings and queries for a file-based driver to the exports of one native
 * library through P/Invoke. Each public method makes one native call. Getters return the native
 * value unchanged, and setters drop the native boolean result. No state is kept on the managed
 * side.
 */
using System;

namespace Vuforia.Internal.VuforiaDriver
{
    /// <summary>
    /// External API used to configure the filedriver for playback.
    /// </summary>
    internal class NativeFileDriver : IFileDriver
    {
        /// <summary>
        /// Every import below binds to this library name. The library is loaded on the first call
        /// to any of them, so a missing library surfaces then as a DllNotFoundException.
        /// </summary>
        const string FILE_DRIVER_NAME = "FileDriver.dll";

        /// <summary>
        /// Cdecl must match the native exports. The enum crosses as its underlying integer, and the
        /// bool return uses default marshalling as a four-byte value.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(FILE_DRIVER_NAME, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        static extern bool fileDriverSetPlaybackMode(FileDriverPlaybackMode mode);

        [System.Runtime.InteropServices.DllImport(FILE_DRIVER_NAME, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        static extern bool fileDriverSetPlaybackStartTime(UInt64 timestamp);

        [System.Runtime.InteropServices.DllImport(FILE_DRIVER_NAME, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        static extern bool fileDriverSetPlaybackEndTime(UInt64 timestamp);

        [System.Runtime.InteropServices.DllImport(FILE_DRIVER_NAME, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        static extern bool fileDriverSetPlaybackLoop(uint loopCount);

        [System.Runtime.InteropServices.DllImport(FILE_DRIVER_NAME, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        static extern UInt64 fileDriverGetSequenceDuration();

        [System.Runtime.InteropServices.DllImport(FILE_DRIVER_NAME, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        static extern UInt64 fileDriverGetPlaybackPosition();


        public UInt64 GetPlaybackPosition()
        {
            return fileDriverGetPlaybackPosition();
        }

        public UInt64 GetSequenceDuration()
        {
            return fileDriverGetSequenceDuration();
        }


        public void SetPlaybackStartTime(UInt64 startTime)
        {
            // Callers get no status back, because the native boolean result is discarded here, as
            // in the other setters.
            fileDriverSetPlaybackStartTime(startTime);
        }

        public void SetPlaybackEndTime(UInt64 endTime)
        {
            fileDriverSetPlaybackEndTime(endTime);
        }

        public void SetPlaybackLoop(UInt32 loopCount)
        {
            fileDriverSetPlaybackLoop(loopCount);
        }

        public void SetPlaybackMode(FileDriverPlaybackMode mode)
        {
            fileDriverSetPlaybackMode(mode);
        }
    }
}
