/*
 * Lists area target observation statuses 1 to 4, so the default value 0 matches no member.
 */
namespace Vuforia
{
    internal enum VuAreaTargetObservationStatusInfo
    {
        NORMAL = 1,
        NOT_OBSERVED = 2,
        RELOCALIZING = 3,
        MISSING_DATA = 4
    }
}
