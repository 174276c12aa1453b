/*
 * Declares an observation without a pose that carries only illumination info.
 */
namespace Vuforia
{
    internal interface IVuIlluminationObservation : IVuObservation
    {
        VuIlluminationObservationInfo Info { get; }
    }
}
