using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Driver plug-in config, passed as const VuDriverConfig* to vuEngineConfigSetAddDriverConfig.
    /// The engine loads the named library itself and hands userData to it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class VuDriverConfig : IVuEngineConfig
    {
        /// <summary>
        /// Library name or path, marshalled as an ANSI copy valid only during the call.
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)]
        public string driverName = "";

        /// <summary>
        /// Driver-specific data; the caller owns the memory and keeps it alive while the engine
        /// uses it.
        /// </summary>
        public IntPtr userData = IntPtr.Zero;

        /// <summary>
        /// User data understood by the file driver: the folder of a recorded sequence. The string
        /// pointer is owned by whoever fills the struct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct FileDriverUserData
        {
            public IntPtr sequenceDirectoryAbsolutePath;
        }
    }
}
