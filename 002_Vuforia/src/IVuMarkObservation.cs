/*
 * Declares a posed observation that carries status, template and instance info, an IVuImage of the
 * instance, which is itself disposable, and an int RuntimeId.
 */
namespace Vuforia
{
    internal interface IVuMarkObservation : IVuObservationWithPose, IVuObservation
    {
        VuVuMarkObservationStatusInfo StatusInfo { get; }
        VuVuMarkObservationTemplateInfo TemplateInfo { get; }
        VuVuMarkObservationInstanceInfo InstanceInfo { get; }
        IVuImage InstanceImage { get; }
        int RuntimeId { get; }
    }
}
