/*
 * Declares a posed observation that carries image-target status info and target info.
 */
namespace Vuforia
{
    internal interface IVuImageTargetObservation : IVuObservationWithPose, IVuObservation
    {
        VuImageTargetObservationStatusInfo StatusInfo { get; }
        VuImageTargetObservationTargetInfo TargetInfo { get; }
    }
}
