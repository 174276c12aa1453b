/*
 * Builds an anchor observation from a stored pose matrix. Its pose status is always TRACKED and
 * its status info always NORMAL, so every anchor counts as tracked in each frame it is reported.
 */
namespace Vuforia.Internal.Observers
{
    /// <summary>
    /// PlayMode implementation of VuAnchorObservation
    /// </summary>
    internal class PlayModeVuAnchorObservation : IVuAnchorObservation
    {
        public int ObserverId { get; }

        public VuObservationType ObservationType => VuObservationType.ANCHOR;

        public VuPoseInfo PoseInfo { get; }

        public VuAnchorObservationStatusInfo StatusInfo => VuAnchorObservationStatusInfo.NORMAL;

        public int AnchorId { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        public PlayModeVuAnchorObservation(IVuAnchorObserver observer, int anchorId, VuMatrix44F pose)
        {
            ObserverId = observer.Id;
            PoseInfo = new VuPoseInfo
            {
                pose = pose,
                poseStatus = VuObservationPoseStatus.TRACKED
            };

            AnchorId = anchorId;
        }
    }
}
