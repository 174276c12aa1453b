/*
 * Declares a posed observation that carries model-target status info and target info, plus a
 * separate state info struct.
 */
namespace Vuforia
{
    internal interface IVuModelTargetObservation : IVuObservationWithPose, IVuObservation
    {
        VuModelTargetObservationStatusInfo StatusInfo { get; }
        VuModelTargetObservationTargetInfo TargetInfo { get; }
        VuModelTargetObservationStateInfo StateInfo { get; }
    }
}
