namespace Vuforia
{
    /// <summary>
    /// Creates area target captures.
    /// </summary>
    internal interface IVuAreaTargetCaptureController
    {
        /// <summary>
        /// Returns null on failure, with error telling why.
        /// </summary>
        IVuAreaTargetCapture CreateAreaTargetCapture(VuAreaTargetCaptureConfig config, out VuAreaTargetCaptureCreationError error);
    }
}
