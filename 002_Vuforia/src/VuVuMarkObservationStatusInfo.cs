/*
 * Observation status codes NORMAL, NOT_OBSERVED and RELOCALIZING, numbered 1 to 3.
 */
namespace Vuforia
{
    internal enum VuVuMarkObservationStatusInfo
    {
        NORMAL = 1,
        NOT_OBSERVED,
        RELOCALIZING
    }
}
