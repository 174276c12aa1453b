/*
 * Wraps a native image target observer. Size starts from the target size read at construction and
 * is refreshed from each observation that the publisher component delivers. Scale, motion hint and
 * tracking optimization calls forward to the native observer and return its success flag. Disposal
 * unsubscribes from the publisher before the base class tears down.
 */
using System;
using UnityEngine;
using Vuforia.Internal.Utility.ExtensionMethods;
using Vuforia.Utility.ExtensionMethods;

namespace Vuforia.Internal.Observers
{
    internal class ImageTargetObserver : ASingleTargetObserver
    {
        public override string Name => ((IVuImageTargetObserver)VuObserver).TargetName;

        /// <summary>
        /// Managed copy that changes only at construction and when an observation arrives.
        /// </summary>
        public Vector3 Size { get; private set; }

        public ImageTargetObserver(Core.IEngine engine, IVuImageTargetObserver vuObserver)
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
            var targetInfo = ((IVuImageTargetObservation)observation).TargetInfo;
            // Overwrites Size with the size reported in the observation's target info.
            Size = targetInfo.size.ToVector3();
        }

        public bool SetImageTargetScale(float scale)
        {
            // Returns the native result; Size is not touched here and changes only when an
            // observation arrives.
            return ((IVuImageTargetObserver)VuObserver).SetTargetScale(scale);
        }

        [Obsolete("TargetMotionHint has been deprecated and will be removed in an upcoming %Vuforia " +
                  "release. Please use TrackingOptimization instead.")]
        public DataSetTrackableBehaviour.TargetMotionHint GetMotionHint()
        {
            return ((IVuImageTargetObserver)VuObserver).MotionHint.ToMotionHint();
        }

        [Obsolete("TargetMotionHint has been deprecated and will be removed in an upcoming %Vuforia " +
                  "release. Please use TrackingOptimization instead.")]
        public bool SetMotionHint(DataSetTrackableBehaviour.TargetMotionHint motionHint)
        {
            return ((IVuImageTargetObserver)VuObserver).SetMotionHint(motionHint.ToVuMotionHint());
        }

        public TrackingOptimization GetTrackingOptimization()
        {
            return ((IVuImageTargetObserver)VuObserver).TrackingOptimization.ToTrackingOptimization();
        }

        public bool SetTrackingOptimization(TrackingOptimization trackingOptimization)
        {
            return ((IVuImageTargetObserver)VuObserver).SetTrackingOptimization(trackingOptimization.ToVuTrackingOptimization());
        }
    }
}
