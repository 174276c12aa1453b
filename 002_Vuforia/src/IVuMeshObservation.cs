/*
 * Declares a posed observation that carries mesh status info and mesh info.
 */
namespace Vuforia
{
    internal interface IVuMeshObservation : IVuObservationWithPose, IVuObservation
    {
        VuMeshObservationStatusInfo StatusInfo { get; }
        VuMeshObservationInfo Info { get; }
    }
}
