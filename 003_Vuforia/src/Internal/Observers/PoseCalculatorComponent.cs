using System;
using Vuforia.Internal.Core;
using Vuforia.Internal.NativeBridge;

namespace Vuforia.Internal.Observers
{
    /// <summary>
    /// Vuforia implementation of the PoseCalculatorComponent
    /// </summary>
    internal class PoseCalculatorComponent : AObserverComponent, IPoseCalculatorComponent
    {
        /// <inheritdoc />
        public Pose? Pose { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public PoseCalculatorComponent(IObserver observer) : base(observer)
        {
        }

        /// <inheritdoc />
        public void ProcessObservation(IVuObservation observation)
        {
            var offsetComponent = Observer.GetComponent<IOffsetComponent>();
            // Compares by reference with this observer.
            var isCenterObserver = offsetComponent != null && offsetComponent.WorldCenterObserver == Observer;
            
            // If this is the center observer, we only use the pose from the ones
            // that is offset from it
            if (isCenterObserver)
            {
                // The world centre observer defines the origin, so it publishes no pose of its
                // own.
                Pose = null;
                return;
            }

            var poseInfo = ((IVuObservationWithPose)observation).PoseInfo;

            // No tracking, no pose
            // Having no tracking is valid
            if (poseInfo.poseStatus == VuObservationPoseStatus.NO_POSE)
            {
                Pose = null;
                return;
            }

            // Conversion depends on the observation type.
            var calculatedPose = NativeToUnityConversionUtil.ConvertNativePoseMatrixToObserverPose(poseInfo.pose, observation.ObservationType);

            if (offsetComponent != null)
            {
                // Applies the world offset so the pose is relative to the current world centre.
                calculatedPose = WorldOriginUtility.NativeToUnity(calculatedPose, offsetComponent.Offset);
            }
            Pose = calculatedPose;
        }
    }
}
