/*
 * Lists capture states numbered 1 to 6. No member is 0, so a default value matches none of them.
 */
namespace Vuforia
{
    internal enum VuAreaTargetCaptureStatus
    {
        INITIALIZED = 1,
        PREPARING = 2,
        CAPTURING = 3,
        PAUSED = 4,
        STOPPED = 5,
        GENERATING = 6
    }
}
