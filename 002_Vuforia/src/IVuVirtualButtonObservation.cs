namespace Vuforia
{
    /// <summary>
    /// Observation of a virtual button; Info carries whether it is pressed.
    /// </summary>
    internal interface IVuVirtualButtonObservation : IVuObservation
    {
        VuVirtualButtonObservationInfo Info { get; }
    }
}
