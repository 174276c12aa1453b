namespace Vuforia
{
    /// <summary>
    /// Pose observation of an anchor; AnchorId matches the id returned when the anchor was created.
    /// </summary>
    internal interface IVuAnchorObservation : IVuObservationWithPose, IVuObservation
    {
        VuAnchorObservationStatusInfo StatusInfo { get; }
        int AnchorId { get; }
    }
}
