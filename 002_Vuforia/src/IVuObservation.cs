/*
 * Declares the base observation contract: the int id of the observer that produced the
 * observation, and its observation type.
 */
namespace Vuforia
{
    internal interface IVuObservation
    {
        int ObserverId { get; }
        VuObservationType ObservationType { get; }
    }
}
