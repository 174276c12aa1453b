namespace Vuforia
{
    /// <summary>
    /// Pose observation of an area target, with status and target details.
    /// </summary>
    internal interface IVuAreaTargetObservation : IVuObservationWithPose, IVuObservation
    {
        VuAreaTargetObservationStatusInfo StatusInfo { get; }
        VuAreaTargetObservationTargetInfo TargetInfo { get; }
    }
}
