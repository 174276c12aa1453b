/*
 * Holds an observer's world-offset state: the offset pose and the observer it is relative to,
 * which SetOffset sets together, plus a pose provider that Init sets.
 */
using System;
using Vuforia.Internal.Core;

namespace Vuforia.Internal.Observers
{
    /// <summary>
    /// Vuforia implementation of OffsetComponent
    /// </summary>
    internal class OffsetComponent : AObserverComponent, IOffsetComponent
    {
        /// <inheritdoc />
        public IObserver WorldCenterObserver { get; private set; } = null;

        /// <inheritdoc />
        public Pose UnityPose => mPoseProvider();

        /// <inheritdoc />
        public Pose InitialUnityPose { get; private set; } = Pose.Identity;

        /// <inheritdoc />
        public Pose Offset { get; private set; } = Pose.Identity;

        /// <summary>
        /// Constructor
        /// </summary>
        public OffsetComponent(IObserver observer) : base(observer)
        {
        }

        /// <inheritdoc />
        public void Init(Func<Pose> poseProvider)
        {
            mPoseProvider = poseProvider;
            // The provider is called once here to capture InitialUnityPose; every later read of
            // UnityPose calls it again. Before Init, both give identity.
            InitialUnityPose = poseProvider();
        }

        /// <inheritdoc />
        public void SetOffset(Pose offset, IObserver worldCenterObserver)
        {
            Offset = offset;
            WorldCenterObserver = worldCenterObserver;
        }

        Func<Pose> mPoseProvider = () => Pose.Identity;
    }
}
