/*
 * Represents one VuMark seen at runtime, created by VuMarkObserver for a single runtime ID and
 * given its own pose and status components. The instance ID and image are read once, from the
 * observation that created it, and are not refreshed. Activation only flips a local flag; no
 * native call is made.
 */
namespace Vuforia.Internal.Observers
{
    using Core;
    using NativeBridge;
    using UnityEngine;
    using Vuforia.Utility.ExtensionMethods;

    /// <summary>
    /// An instance of a <see cref="VuMarkObserver"/>
    /// </summary>
    internal class VuMarkInstance : AObserver, IObserverWithName
    {
        public VuMarkObserver VuMarkObserver { get; }

        private bool mActivated;
        public override bool Activated => mActivated;
        public string Name => VuMarkObserver.Name;
        public VuMarkInstanceId InstanceId { get; }
        public Image InstanceImage { get; }

        /// <summary>
        /// The runtime ID becomes this observer's Id, which VuMarkObserver also uses as its
        /// dictionary key.
        /// </summary>
        internal VuMarkInstance(VuMarkObserver observer, IVuMarkObservation observation) : base(observer.Engine, observation.RuntimeId)
        {
            VuMarkObserver = observer;

            VuVuMarkObservationInstanceInfo instanceInfo = observation.InstanceInfo;
            InstanceId = new VuMarkInstanceIdImpl(instanceInfo.buffer, instanceInfo.numericValue, instanceInfo.dataType.ToVuMarkInstanceIdType());
            InstanceImage = new Image(observation.InstanceImage);

            AddComponent(new PoseCalculatorComponent(this));
            AddComponent(new OffsetComponent(this));
            AddComponent(new TargetStatusFromPoseInfoComponent(this));
            AddComponent(new PosePublisherComponent(this));
        }

        protected override bool DoActivate()
        {
            mActivated = true;
            return true;
        }

        protected override bool DoDeactivate()
        {
            mActivated = false;
            return true;
        }
    }
}
