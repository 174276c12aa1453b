/*
 * Raises OnPoseUpdated with the pose that the observer's IPoseCalculatorComponent computed during
 * the processing pass. When that pose is null, as with no tracking or on the world center
 * observer, nothing is raised.
 */
using System;
using Vuforia.Internal.Core;

namespace Vuforia.Internal.Observers
{
    /// <summary>
    /// Vuforia implementation of PosePublisherComponent
    /// </summary>
    internal class PosePublisherComponent : AObserverComponent, IObservationPublisherComponent
    {
        public event Action<IObserverComponent, IVuObservationWithPose, Pose> OnPoseUpdated;

        /// <summary>
        /// Constructor
        /// </summary>
        public PosePublisherComponent(IObserver observer) : base(observer)
        {
        }

        /// <inheritdoc />
        public void PublishObservation(IVuObservation observation)
        {
            var calculatedPose = Observer.GetComponent<IPoseCalculatorComponent>().Pose;
            if (calculatedPose != null)
            {
                OnPoseUpdated?.Invoke(this, (IVuObservationWithPose)observation, calculatedPose.Value); 
            }
        }
    }
}
