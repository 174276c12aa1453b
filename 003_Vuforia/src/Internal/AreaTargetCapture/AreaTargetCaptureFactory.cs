using Vuforia.Internal.Observers;

namespace Vuforia.Internal.AreaTargetCapture
{
    internal class AreaTargetCaptureFactory : IAreaTargetCaptureFactory
    {
        /// <summary>
        /// The capture builds its map from the device pose alone; the anchor observer plays no
        /// part in it.
        /// </summary>
        public Vuforia.AreaTargetCapture CreateAreaTargetCapture(IVuAreaTargetCaptureController vuAreaTargetCaptureController,
            DeviceObserver deviceObserver, AnchorObserver anchorObserver)
        {
            return new Vuforia.AreaTargetCapture(vuAreaTargetCaptureController, deviceObserver);
        }
    }
}
