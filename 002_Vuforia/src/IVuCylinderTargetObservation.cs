/*
 * Declares a posed observation that adds cylinder-target status info and target info to the base
 * observer id and type.
 */
namespace Vuforia
{
    internal interface IVuCylinderTargetObservation : IVuObservationWithPose, IVuObservation
    {
        VuCylinderTargetObservationStatusInfo StatusInfo { get; }
        VuCylinderTargetObservationTargetInfo TargetInfo { get; }
    }
}
