using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Version of the native engine library, read with VuEngine.VersionInfo.
    /// </summary>
    internal struct VuLibraryVersionInfo
    {
        /// <summary>
        /// Full version text as the library reports it, "major.minor.patch" first.
        /// </summary>
        public string versionString;

        /// <summary>
        /// Layout returned by value from vuEngineGetLibraryVersionInfo. versionString points to a
        /// static string owned by the library.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct Internal
        {
            public int major;
            public int minor;
            public int patch;
            public int build;
            public IntPtr versionString;
        }

        /// <summary>
        /// The string is copied into managed memory.
        /// </summary>
        internal static VuLibraryVersionInfo Create(Internal nativeInfo)
        {
            return new VuLibraryVersionInfo
            {
                versionString = Marshal.PtrToStringAnsi(nativeInfo.versionString)
            };
        }
    }
}
