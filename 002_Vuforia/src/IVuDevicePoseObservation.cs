/*
 * Declares a posed observation whose only addition is device-pose status info.
 */
namespace Vuforia
{
    internal interface IVuDevicePoseObservation : IVuObservationWithPose, IVuObservation
    {
        VuDevicePoseObservationStatusInfo StatusInfo { get; }
    }
}
