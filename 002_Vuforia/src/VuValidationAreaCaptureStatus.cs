/*
 * Capture states, numbered implicitly from INITIALIZED = 1 to STOPPED = 4.
 */
namespace Vuforia
{
    internal enum VuValidationAreaCaptureStatus
    {
        INITIALIZED = 1,
        CAPTURING,
        PAUSED,
        STOPPED
    }
}
