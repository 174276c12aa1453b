/*
 * Model target observation status details, numbered from NORMAL at 1 to WRONG_SCALE at 6.
 */
namespace Vuforia
{
    enum VuModelTargetObservationStatusInfo
    {
        NORMAL = 1,
        NOT_OBSERVED,
        INITIALIZING,
        RELOCALIZING,
        NO_DETECTION_RECOMMENDING_GUIDANCE,
        WRONG_SCALE,
    };
}
