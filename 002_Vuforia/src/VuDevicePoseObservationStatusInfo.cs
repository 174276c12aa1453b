/*
 * Device pose observation status details, numbered 1 to 8, from NORMAL to INSUFFICIENT_LIGHT.
 */
namespace Vuforia
{
    enum VuDevicePoseObservationStatusInfo
    {
        NORMAL = 1,
        NOT_OBSERVED,
        UNKNOWN,
        INITIALIZING,
        RELOCALIZING,
        EXCESSIVE_MOTION,
        INSUFFICIENT_FEATURES,
        INSUFFICIENT_LIGHT
    }
}
