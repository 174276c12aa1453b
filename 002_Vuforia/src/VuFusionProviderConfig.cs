using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Fusion provider choice, passed as const VuFusionProviderConfig* to
    /// vuEngineConfigSetAddFusionProviderConfig.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class VuFusionProviderConfig : IVuEngineConfig
    {
        /// <summary>
        /// TRUE prefers the platform's own fusion provider where one exists.
        /// </summary>
        public VuBool usePlatformFusionProvider = VuBool.TRUE;
    }
}
