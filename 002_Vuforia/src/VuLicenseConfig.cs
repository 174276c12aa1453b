using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Licence key config, passed as const VuLicenseConfig* to vuEngineConfigSetAddLicenseConfig.
    /// The sequential layout is the native struct, so the class itself is marshalled.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class VuLicenseConfig : IVuEngineConfig
    {
        /// <summary>
        /// Marshalled as an ANSI copy that lives only for the duration of the call; a null key
        /// arrives as a null pointer.
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)]
        public string key = "";
    }
}
