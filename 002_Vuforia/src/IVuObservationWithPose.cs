/*
 * Adds a VuPoseInfo to the base observation, and the posed observation interfaces in this
 * namespace extend it.
 */
namespace Vuforia
{
    internal interface IVuObservationWithPose : IVuObservation
    {
        VuPoseInfo PoseInfo { get; }
    }
}
