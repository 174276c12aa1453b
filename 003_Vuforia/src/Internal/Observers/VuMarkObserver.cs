/*
 * Manages VuMarkInstance objects for one native VuMark observer, keyed by runtime ID. For each
 * observation, the pre-process component creates an instance when a runtime ID first has a pose
 * and stops it once the pose is lost. The filter component routes an observation to the instance
 * with that ID. Starting and stopping raise OnStartedTrackingInstance and
 * OnStoppedTrackingInstance, and stopped instances are disposed. Pausing Vuforia, deactivating or
 * destroying the observer stops all instances and raises OnDisposedOfAllNativeInstances.
 */
namespace Vuforia.Internal.Observers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Core;
    using NativeBridge;
    using Internal.Utility.ExtensionMethods;
    using UnityEngine;
    using Vuforia.Utility.ExtensionMethods;

    internal class VuMarkObserver : ANativeObserver, IObserverWithName
    {
        /// <summary>
        /// Maps runtime ID to live instance; an entry exists only between StartTrackingInstance and
        /// StopTrackingInstance.
        /// </summary>
        private readonly Dictionary<int, VuMarkInstance> mTrackedInstances = new Dictionary<int, VuMarkInstance>();

        public event Action<float, float> TemplateResized;

        public string Name => ((IVuMarkObserver)VuObserver).TemplateName;

        public bool TrackingFromRuntimeAppearance
        {
            get => ((IVuMarkObserver)VuObserver).TrackingFromRuntimeAppearance;
            set => ((IVuMarkObserver)VuObserver).SetTrackingFromRuntimeAppearance(value);
        }

        public Vector2 Origin => ((IVuMarkObserver)VuObserver).Origin.ToVector2();

        public string VuMarkUserData => ((IVuMarkObserver)VuObserver).UserData;

        public Vector3 Size => ((IVuMarkObserver)VuObserver).TemplateSize.ToVector3();

        public Bounds Bounds => NativeToUnityConversionUtil.ConvertNativeAABBToObserverBounds(((IVuMarkObserver)VuObserver).BoundingBox, VuObserver.ObserverType);

        public VuMarkObserver(IEngine engine, IVuMarkObserver vuObserver) : base(engine, vuObserver)
        {
            AddComponent(new VuMarkPreProcessObservationComponent(this));
            AddComponent(new VuMarkObservationFilterComponent(this));

            // Removed in OnDispose; until then the engine's event keeps a reference to this
            // observer.
            engine.OnVuforiaPaused += OnVuforiaPaused;
        }

        private void OnVuforiaPaused(bool paused)
        {
            // Only pausing stops instances; resuming does nothing here, and instances reappear as
            // tracked observations arrive.
            if (paused)
            {
                StopTrackingAllInstances(disposedOfNativeInstances: true);
            }
        }

        public bool SetTemplateScale(float scale)
        {
            // Size is read back from native after a successful call, so listeners get the
            // resulting width and height rather than the factor. A failed call raises nothing.
            var success = ((IVuMarkObserver)VuObserver).SetTemplateScale(scale);
            if (success)
            {
                var newSize = Size;
                TemplateResized?.Invoke(newSize.x, newSize.y);
            }

            return success;
        }

        protected override void OnDispose()
        {
            Engine.OnVuforiaPaused -= OnVuforiaPaused;

            base.OnDispose();
        }

        /// <summary>
        /// True once anything has subscribed to OnStartedTrackingInstance.
        /// </summary>
        public bool InstanceManagerAssigned => OnStartedTrackingInstance != null;
        public event Action<VuMarkInstance> OnStartedTrackingInstance;
        public event Action<VuMarkInstance> OnStoppedTrackingInstance;

        public event Action<VuMarkObserver> OnDisposedOfAllNativeInstances;

        internal VuMarkInstance StartTrackingInstance(IVuMarkObservation observation)
        {
            var instance = new VuMarkInstance(this, observation);
            // Dictionary.Add throws on a duplicate runtime ID; the pre-process component calls
            // this only when no instance exists for that ID.
            mTrackedInstances.Add(instance.Id, instance);

            OnStartedTrackingInstance?.Invoke(instance);

            return instance;
        }

        internal void StopTrackingInstance(VuMarkInstance vuMarkInstance)
        {
            // Removed first, then listeners see the instance while it is still undisposed, and
            // only after that is it disposed.
            mTrackedInstances.Remove(vuMarkInstance.Id);

            OnStoppedTrackingInstance?.Invoke(vuMarkInstance);

            vuMarkInstance.Dispose();
        }

        /// <summary>
        /// Stops and disposes every instance without raising OnDisposedOfAllNativeInstances.
        /// </summary>
        internal void StopTrackingAllInstances()
        {
            StopTrackingAllInstances(disposedOfNativeInstances: false);
        }

        private void StopTrackingAllInstances(bool disposedOfNativeInstances)
        {
            // Copied to a list because StopTrackingInstance removes entries from the dictionary
            // during the loop.
            mTrackedInstances.Values.ToList().ForEach(StopTrackingInstance);

            if (disposedOfNativeInstances)
            {
                OnDisposedOfAllNativeInstances?.Invoke(this);
            }
        }

#pragma warning disable 0618
        [Obsolete("TargetMotionHint has been deprecated and will be removed in an upcoming %Vuforia release. Please use TrackingOptimization instead.")]
        public DataSetTrackableBehaviour.TargetMotionHint GetMotionHint() => ((IVuMarkObserver)VuObserver).MotionHint.ToMotionHint();
        [Obsolete("TargetMotionHint has been deprecated and will be removed in an upcoming %Vuforia release. Please use TrackingOptimization instead.")]
        public bool SetMotionHint(DataSetTrackableBehaviour.TargetMotionHint motionHint) => ((IVuMarkObserver)VuObserver).SetMotionHint(motionHint.ToVuMotionHint());
#pragma warning restore 0618
        public TrackingOptimization GetTrackingOptimization() => ((IVuMarkObserver)VuObserver).TrackingOptimization.ToTrackingOptimization();
        public bool SetTrackingOptimization(TrackingOptimization trackingOptimization) => ((IVuMarkObserver)VuObserver).SetTrackingOptimization(trackingOptimization.ToVuTrackingOptimization());

        /// <summary>
        /// Registers a <see cref="VuMarkObserver"/>'s activity upon receiving observations for that instance.
        /// </summary>
        private class VuMarkPreProcessObservationComponent : AObserverComponent, IObservationPreprocessComponent
        {
            private readonly VuMarkObserver mObserver;

            public VuMarkPreProcessObservationComponent(IObserver observer) : base(observer)
            {
                mObserver = (VuMarkObserver)observer;
            }

            public void PreprocessObservation(IVuObservation observation)
            {
                var vuMarkObservation = (IVuMarkObservation)observation;

                var id = vuMarkObservation.RuntimeId;
                // Any pose status other than NO_POSE counts as tracked.
                var isTracked = vuMarkObservation.PoseInfo.poseStatus != VuObservationPoseStatus.NO_POSE;

                mObserver.mTrackedInstances.TryGetValue(id, out var instance);

                // Trace for runtime ID 7: an untracked observation with no instance does nothing.
                // The first tracked one creates an instance, and later tracked ones keep it. A
                // NO_POSE observation stops and disposes it.
                if (instance == null & isTracked)
                {
                    instance = mObserver.StartTrackingInstance(vuMarkObservation);
                }

                if (instance != null && !isTracked)
                {
                    mObserver.StopTrackingInstance(instance);
                }
            }

            /// <summary>
            /// Deactivation and destruction, like pausing, also raise
            /// OnDisposedOfAllNativeInstances.
            /// </summary>
            public override void OnObserverDeactivated() => mObserver.StopTrackingAllInstances(disposedOfNativeInstances: true);

            public override void OnObserverDestroyed() => mObserver.StopTrackingAllInstances(disposedOfNativeInstances: true);
        }

        /// <summary>
        /// Handles <see cref="VuMarkInstance"/> observations
        /// </summary>
        private class VuMarkObservationFilterComponent : AObservationFilterComponent
        {
            private readonly VuMarkObserver mObserver;

            public VuMarkObservationFilterComponent(IObserver observer) : base(observer)
            {
                mObserver = (VuMarkObserver)observer;
            }

            protected override IObserver GetObservationHandlerInternal(IVuObservation observation)
            {
                var vuMarkObservation = (IVuMarkObservation)observation;

                var id = vuMarkObservation.RuntimeId;

                // Returns null when the runtime ID has no live instance.
                mObserver.mTrackedInstances.TryGetValue(id, out var instance);
                return instance;
            }
        }
    }
}
