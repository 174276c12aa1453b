/*
 * Represents one anchor as an observer with its own Id, name and last known pose. It starts with
 * the pose given at creation. Position and Rotation are replaced whenever its
 * PosePublisherComponent reports a computed pose, so they follow the most recent tracked
 * observation. Activation only sets a local flag; nothing native is called.
 */
using UnityEngine;
using Vuforia.Internal.Core;

namespace Vuforia.Internal.Observers
{
    /// <summary>
    /// Handle to single Vuforia Anchor
    /// </summary>
    internal class AnchorInstance : AObserver, IObserverWithName
    {
        /// <inheritdoc />
        public string Name { get; }

        public override bool Activated => mActivated;

        public Vector3 Position { get; private set; }

        public Quaternion Rotation { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public AnchorInstance(IEngine engine, string name, int anchorId, Vector3 position, Quaternion rotation) : base(engine, anchorId)
        {
            Name = name;
            Position = position;
            Rotation = rotation;

            AddComponent(new PoseCalculatorComponent(this));
            AddComponent(new OffsetComponent(this));
            AddComponent(new TargetStatusFromPoseInfoComponent(this));

            var posePublisher = AddComponent(new PosePublisherComponent(this));
            // The handler is removed in OnDispose, before base cleanup, so the publisher stops
            // calling back into a disposed instance.
            posePublisher.OnPoseUpdated += OnPoseUpdatedInternal;
        }

        /// <inheritdoc />
        protected override void OnDispose()
        {
            var posePublisher = GetComponent<PosePublisherComponent>();
            posePublisher.OnPoseUpdated -= OnPoseUpdatedInternal;

            base.OnDispose();
        }

        /// <inheritdoc />
        protected override bool DoActivate()
        {
            mActivated = true;
            return true;
        }

        /// <inheritdoc />
        protected override bool DoDeactivate()
        {
            mActivated = false;
            return true;
        }

        private void OnPoseUpdatedInternal(IObserverComponent component, IVuObservationWithPose observation, Core.Pose pose)
        {
            // The pose comes from PoseCalculatorComponent with the world offset already applied.
            Position = pose.Position;
            Rotation = pose.Rotation;
        }

        private bool mActivated;
    }
}
