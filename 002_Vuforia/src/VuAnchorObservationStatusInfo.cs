/*
 * Lists anchor observation statuses starting at 1, so the default value 0 matches no named member.
 */
namespace Vuforia
{
    internal enum VuAnchorObservationStatusInfo
    {
        NORMAL = 1,
        NOT_OBSERVED = 2,
        RELOCALIZING = 3
    }
}
