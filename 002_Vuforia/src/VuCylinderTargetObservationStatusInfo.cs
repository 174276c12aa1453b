/*
 * Cylinder target observation status details, numbered from NORMAL at 1 to RELOCALIZING at 3.
 */
namespace Vuforia
{
    enum VuCylinderTargetObservationStatusInfo
    {
        NORMAL = 1,
        NOT_OBSERVED,
        RELOCALIZING
    };
}
