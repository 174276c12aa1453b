/*
 * Declares a posed observation that carries multi-target status info and target info.
 */
namespace Vuforia
{
    internal interface IVuMultiTargetObservation : IVuObservationWithPose, IVuObservation
    {
        VuMultiTargetObservationStatusInfo StatusInfo { get; }
        VuMultiTargetObservationTargetInfo TargetInfo { get; }
    }
}
