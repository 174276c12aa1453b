/*
 * Wraps a native multi target observer. Size starts from the target size read at construction and
 * is overwritten by each observation that the publisher component delivers. Motion hint and
 * tracking optimization calls forward to the native observer, converting enums and returning its
 * success flag. Disposal unsubscribes from the publisher before the base class tears down.
 */
using System;
using UnityEngine;
using Vuforia.Internal.NativeBridge;
using Vuforia.Internal.Utility.ExtensionMethods;
using Vuforia.Utility.ExtensionMethods;

namespace Vuforia.Internal.Observers
{
    internal class MultiTargetObserver : ASingleTargetObserver
    {
        public override string Name => ((IVuMultiTargetObserver)VuObserver).TargetName;

        /// <summary>
        /// Managed copy that changes only at construction and when an observation arrives.
        /// </summary>
        public Vector3 Size { get; private set; }

        public MultiTargetObserver(Core.IEngine engine, IVuMultiTargetObserver vuObserver)
            : base(engine, vuObserver)
        {
            Size = vuObserver.TargetSize.ToVector3();

            var observationPublisherComponent = AddComponent(new ObservationPublisherComponent(this));
            observationPublisherComponent.OnObservation += OnObservation;
        }

        protected override void OnDispose()
        {
            // Unsubscribes before base disposal so the publisher no longer holds this instance's
            // handler.
            GetComponent<ObservationPublisherComponent>().OnObservation -= OnObservation;

            base.OnDispose();
        }

        private void OnObservation(IObserverComponent component, IVuObservation observation)
        {
            var targetInfo = ((IVuMultiTargetObservation)observation).TargetInfo;
            // Overwrites Size with the size in the observation's target info; the cast throws if
            // another observation kind arrives.
            Size = targetInfo.size.ToVector3();
        }

        [Obsolete("TargetMotionHint has been deprecated and will be removed in an upcoming %Vuforia " +
                  "release. Please use TrackingOptimization instead.")]
        public DataSetTrackableBehaviour.TargetMotionHint GetMotionHint()
        {
            return ((IVuMultiTargetObserver)VuObserver).MotionHint.ToMotionHint();
        }

        [Obsolete("TargetMotionHint has been deprecated and will be removed in an upcoming %Vuforia " +
                  "release. Please use TrackingOptimization instead.")]
        public bool SetMotionHint(DataSetTrackableBehaviour.TargetMotionHint motionHint)
        {
            // Returns the native success flag; nothing is stored on the managed side.
            return ((IVuMultiTargetObserver)VuObserver).SetMotionHint(motionHint.ToVuMotionHint());
        }

        public TrackingOptimization GetTrackingOptimization()
        {
            return ((IVuMultiTargetObserver)VuObserver).TrackingOptimization.ToTrackingOptimization();
        }

        public bool SetTrackingOptimization(TrackingOptimization trackingOptimization)
        {
            return ((IVuMultiTargetObserver)VuObserver).SetTrackingOptimization(trackingOptimization.ToVuTrackingOptimization());
        }
    }
}
