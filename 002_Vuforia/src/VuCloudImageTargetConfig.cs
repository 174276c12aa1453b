using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Credentials of the cloud recognition service. The class itself has the native layout and is
    /// passed as const VuCloudImageTargetConfig* to vuEngineCreateCloudImageTargetObserver; the
    /// strings are ANSI copies valid only during the call.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class VuCloudImageTargetConfig
    {
        [MarshalAs(UnmanagedType.LPStr)]
        public string userAuth = "";
        [MarshalAs(UnmanagedType.LPStr)]
        public string secretAuth = "";
        public VuBool activate = VuBool.TRUE;
    }
}
