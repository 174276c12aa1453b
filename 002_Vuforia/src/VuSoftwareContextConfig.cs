using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Names the host software, passed as const VuSoftwareContextConfig* to
    /// vuEngineConfigSetAddSoftwareContextConfig.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class VuSoftwareContextConfig : IVuEngineConfig
    {
        public VuSoftwareContextType softwareContextType = VuSoftwareContextType.NATIVE;

        /// <summary>
        /// Marshalled as an ANSI copy valid only during the call.
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)]
        public string softwareVersion = "";
    }
}
