/*
 * Declares a posed observation that carries validation area status info, area info and validation
 * info.
 */
namespace Vuforia
{
    internal interface IVuValidationAreaObservation : IVuObservationWithPose, IVuObservation
    {
        VuValidationAreaObservationStatusInfo StatusInfo { get; }
        VuValidationAreaObservationAreaInfo AreaInfo { get; }
        VuValidationAreaObservationValidationInfo ValidationInfo { get; }
    }
}
