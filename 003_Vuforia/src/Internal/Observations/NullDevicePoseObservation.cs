using Vuforia.Internal.Core;
using Vuforia.Internal.NativeBridge;

namespace Vuforia.Internal.Observations
{
    /// <summary>
    /// Stands in for a device pose result with an identity pose and NO_POSE status, tied to the
    /// given observer's id.
    /// </summary>
    internal class NullDevicePoseObservation : IVuDevicePoseObservation
    {
        public NullDevicePoseObservation(IVuObserver vuDevicePoseObserver)
        {
            ObserverId = vuDevicePoseObserver.Id;

            PoseInfo = new VuPoseInfo
            {
                pose = NativeToUnityConversionUtil.ConvertUnityObserverPoseToNativePoseMatrix(Pose.Identity, ObservationType),
                poseStatus = VuObservationPoseStatus.NO_POSE
            };
        }

        public int ObserverId { get; }

        public VuObservationType ObservationType => VuObservationType.DEVICE_POSE;

        public VuPoseInfo PoseInfo { get; }

        public VuDevicePoseObservationStatusInfo StatusInfo => VuDevicePoseObservationStatusInfo.NORMAL;
    }
}
