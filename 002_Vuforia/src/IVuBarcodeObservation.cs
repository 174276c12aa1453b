namespace Vuforia
{
    /// <summary>
    /// Observation of one detected barcode: its id and its decoded content.
    /// </summary>
    internal interface IVuBarcodeObservation : IVuObservation
    {
        VuBarcodeObservationInfo Info { get; }
        VuBarcodeObservationInstanceInfo InstanceInfo { get; }
    }
}
