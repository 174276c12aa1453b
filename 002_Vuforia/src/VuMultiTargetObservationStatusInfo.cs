/*
 * Multi target observation status details, numbered from NORMAL at 1 to RELOCALIZING at 3.
 */
namespace Vuforia
{
    enum VuMultiTargetObservationStatusInfo
    {
        NORMAL = 1,
        NOT_OBSERVED,
        RELOCALIZING
    }
}
