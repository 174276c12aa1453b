namespace Vuforia
{
    /// <summary>
    /// A target found by cloud recognition; it can be handed to image target observer creation.
    /// </summary>
    internal interface IVuCloudImageTargetObservation : IVuObservation
    {
        VuCloudImageTargetObservationTargetInfo TargetInfo { get; }
    }
}
