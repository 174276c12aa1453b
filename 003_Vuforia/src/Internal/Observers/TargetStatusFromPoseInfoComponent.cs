using System;
using Vuforia.Internal.NativeBridge;
using Vuforia.Utility.ExtensionMethods;

namespace Vuforia.Internal.Observers
{
    /// <summary>
    /// Vuforia implementation of TargetStatusComponent that uses
    /// the pose status of an IVuObservationWithPose.
    /// Should be used by observers that do not require the
    /// full flexibility of TrackableStatus, which allows
    /// different tracking statues to map to the same status
    /// level.
    /// </summary>
    internal class TargetStatusFromPoseInfoComponent : AObserverComponent, ITargetStatusComponent, IObservationPublisherComponent
    {
        /// <inheritdoc />
        public TargetStatus TargetStatus { get; private set; }

        /// <inheritdoc />
        public event Action<IObserverComponent, IVuObservation, TargetStatus> OnTargetStatusUpdated;

        /// <summary>
        /// Constructor
        /// </summary>
        public TargetStatusFromPoseInfoComponent(IObserver observer) : base(observer)
        {
            // Starts as not observed until the first observation arrives.
            TargetStatus = TargetStatus.NotObserved;
        }

        /// <inheritdoc />
        public void ProcessObservation(IVuObservation observation)
        {
            var observationWithPose = (IVuObservationWithPose)observation;
            TargetStatus = new TargetStatus(observationWithPose.PoseInfo.poseStatus.ToStatus(), 
                observationWithPose.ConvertNativeStatusInfoToUnity());
        }

        /// <inheritdoc />
        public void PublishObservation(IVuObservation observation)
        {
             // Publishes the status computed during this frame's processing.
             OnTargetStatusUpdated?.Invoke(this, observation, TargetStatus);
        }

        public override void OnObserverDeactivated()
        {
            // A disabled component neither resets nor reports status.
            if (!Enabled)
            {
                return;
            }
            
            TargetStatus = TargetStatus.NotObserved;
            // Passes a null observation, since the update comes from deactivation, not from a
            // frame.
            OnTargetStatusUpdated?.Invoke(this, null, TargetStatus);
        }
    }
}
