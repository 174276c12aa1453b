using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Device calibration settings, passed as const VuDeviceCalibrationConfig* to
    /// vuEngineConfigSetAddDeviceCalibrationConfig. Engine hints change the field on the instance
    /// held by the config set, which then adds it again.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class VuDeviceCalibrationConfig : IVuEngineConfig
    {
        public VuBool asyncFetchLatestCalibration = VuBool.FALSE;
    }
}
