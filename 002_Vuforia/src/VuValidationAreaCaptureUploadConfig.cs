using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Upload of a captured directory with the given credentials.
    /// </summary>
    internal class VuValidationAreaCaptureUploadConfig
    {
        public string sourceDirectory = "";
        public string userAuth = "";
        public string secretAuth = "";
        public VuBool start = VuBool.TRUE;

        /// <summary>
        /// Layout passed as const VuValidationAreaCaptureUploadConfig* to
        /// vuUploadControllerCreateValidationAreaCaptureUpload.
        /// The strings are ANSI copies valid only during the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct Internal
        {
            [MarshalAs(UnmanagedType.LPStr)]
            public string sourceDirectory;
            [MarshalAs(UnmanagedType.LPStr)]
            public string userAuth;
            [MarshalAs(UnmanagedType.LPStr)]
            public string secretAuth;
            public VuBool start;

            public static Internal Create(VuValidationAreaCaptureUploadConfig config)
            {
                return new Internal
                {
                    sourceDirectory = config.sourceDirectory,
                    userAuth = config.userAuth,
                    secretAuth = config.secretAuth,
                    start = config.start
                };
            }
        }
    }
}
