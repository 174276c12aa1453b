/*
 * Answers whether the device is see-through eyewear by using the runtime HoloLens check, and keeps
 * a configuration flag read at construction.
 */
namespace Vuforia.Internal.Core
{
    class DeviceInfo : IDeviceInfo
    {
        private readonly bool mUseThirdPartySeethroughEyewear;

        public DeviceInfo(VuforiaConfiguration vuforiaConfiguration)
        {
            mUseThirdPartySeethroughEyewear = vuforiaConfiguration.DeviceTracker.UseThirdPartySeethroughEyewear;
        }

        public bool IsSeethruEyewearDevice()
        {
            return VuforiaRuntimeUtilities.IsHoloLensDevice();
        }
    }
}
