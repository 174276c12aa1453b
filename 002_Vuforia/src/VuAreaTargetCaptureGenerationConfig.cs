using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Generation of an area target from a stopped capture, with the service credentials,
    /// the target name, the output directory and the outputs to write.
    /// </summary>
    internal class VuAreaTargetCaptureGenerationConfig
    {
        public string userAuth = "";
        public string secretAuth = "";
        public string targetName = "";
        public string outputDirectory = "";
        public VuBool generateAuthoringFiles = VuBool.TRUE;
        public VuBool generatePackages = VuBool.TRUE;
        public VuBool generateDatabase = VuBool.TRUE;

        /// <summary>
        /// Layout passed as const VuAreaTargetCaptureGenerationConfig* to vuAreaTargetCaptureGenerate.
        /// The strings are ANSI copies valid only during the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct Internal
        {
            [MarshalAs(UnmanagedType.LPStr)]
            public string userAuth;
            [MarshalAs(UnmanagedType.LPStr)]
            public string secretAuth;
            [MarshalAs(UnmanagedType.LPStr)]
            public string targetName;
            [MarshalAs(UnmanagedType.LPStr)]
            public string outputDirectory;
            public VuBool generateAuthoringFiles;
            public VuBool generatePackages;
            public VuBool generateDatabase;

            public static Internal Create(VuAreaTargetCaptureGenerationConfig config)
            {
                return new Internal
                {
                    userAuth = config.userAuth,
                    secretAuth = config.secretAuth,
                    targetName = config.targetName,
                    outputDirectory = config.outputDirectory,
                    generateAuthoringFiles = config.generateAuthoringFiles,
                    generatePackages = config.generatePackages,
                    generateDatabase = config.generateDatabase
                };
            }
        }
    }
}
