using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Internal engine switches, passed as const VuInternalConfig* to
    /// vuEngineConfigSetAddInternalConfig. Seven int32 booleans in this order; engine hints change
    /// them on the instance held by the config set, which then adds it again.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class VuInternalConfig : IVuEngineConfig
    {
        public VuBool enableSideLoadedDeviceCalibration = VuBool.FALSE;
        public VuBool noObservationsWhileNotTracking = VuBool.FALSE;
        public VuBool enableAreaTargetWithVISLAM = VuBool.FALSE;
        public VuBool enableAreaTargetCaptureWithAllPlatformFusion = VuBool.FALSE;
        public VuBool disableObservers = VuBool.FALSE;
        public VuBool disableLicenseEnforcementInPrivateBuild = VuBool.FALSE;
        public VuBool disableCameraAccess = VuBool.FALSE;
    }
}
