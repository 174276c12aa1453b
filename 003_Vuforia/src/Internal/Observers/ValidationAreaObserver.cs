/*
 * Wraps a native validation area observer as a Unity-side observer. Its name, size, training
 * status, pose offset and label list are all read live from the native object. It can be linked to
 * one ASingleTargetObserver at a time. The link is dropped when that observer is destroyed or this
 * one is disposed. Validation observations arriving through the publisher component are forwarded
 * to OnValidationUpdated as status and validation info.
 */
namespace Vuforia.Internal.Observers
{
    using Core;
    using System;
    using System.Linq;
    using UnityEngine;
    using Vuforia.Utility.ExtensionMethods;
    using NativeBridge;
    using Internal.Utility.ExtensionMethods;

    internal class ValidationAreaObserver : ANativeObserver, IObserverWithName
    {
        private readonly IVuValidationAreaObserver mValidationAreaObserver;
        private ASingleTargetObserver mAssociatedObserver;
        public string Name => ((IVuValidationAreaObserver)VuObserver).AreaName;

        public Vector3 Size => mValidationAreaObserver.AreaSize.ToVector3();

        public VuValidationAreaTrainingStatus TrainingStatus => mValidationAreaObserver.TrainingStatus;

        /// <summary>
        /// Set to false whenever the association changes, on deactivation and on disposal.
        /// </summary>
        public bool IsCapturing { get; private set; }

        /// <summary>
        /// Rebuilt on every read by converting the native pose matrix into a Unity pose and back
        /// into a TRS matrix.
        /// </summary>
        public Matrix4x4 PoseOffset
        {
            get
            {
                var poseMatrix = mValidationAreaObserver.PoseOffset;
                var pose = NativeToUnityConversionUtil.ConvertNativePoseMatrixToUnityPose(poseMatrix);
                return Matrix4x4.TRS(pose.Position, pose.Rotation, pose.Scale);
            }
        }

        public System.Collections.Generic.IList<string> AvailableLabels
        {
            // Returns a new list on each read, so editing it leaves the observer untouched.
            get => new System.Collections.Generic.List<string>(mValidationAreaObserver.AvailableLabels.Select(label => label.Name));
        }

        public event Action<VuValidationAreaObservationStatusInfo, VuValidationAreaObservationValidationInfo> OnValidationUpdated;

        public ValidationAreaObserver(Core.IEngine engine, IVuValidationAreaObserver vuObserver)
            : base(engine, vuObserver)
        {
            mValidationAreaObserver = vuObserver;

            AddComponent(new PoseCalculatorComponent(this));
            AddComponent(new OffsetComponent(this));
            AddComponent(new PosePublisherComponent(this));

            AddComponent(new ObservationPublisherComponent(this)).OnObservation += OnObservation;
        }

        /// <summary>
        /// A null observer returns false and keeps any current link. Otherwise the current link is
        /// removed first, so if the native call then fails, no association remains at all. On
        /// success, the target's destroyed event is hooked so that destroying the target unlinks it
        /// here.
        /// </summary>
        public bool SetAssociatedObserver(ASingleTargetObserver observer)
        {
            if (observer == null)
            {
                return false;
            }

            RemoveAssociatedObserver();
            if (mValidationAreaObserver.SetAssociatedObserver(observer.VuObserver))
            {
                IsCapturing = false;
                mAssociatedObserver = observer;
                mAssociatedObserver.OnObserverDestroyed += OnAssociatedObserverDestroyed;
                return true;
            }

            return false;
        }

        public ASingleTargetObserver GetAssociatedObserver()
        {
            return mAssociatedObserver;
        }

        public bool RemoveAssociatedObserver()
        {
            if (mValidationAreaObserver == null)
            {
                return false;
            }

            // Local state is cleared only when the native removal succeeds; on failure the old
            // link and its event subscription stay in place.
            if (mValidationAreaObserver.RemoveAssociatedObserver())
            {
                IsCapturing = false;
                if (mAssociatedObserver != null)
                {
                    mAssociatedObserver.OnObserverDestroyed -= OnAssociatedObserverDestroyed;
                    mAssociatedObserver = null;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Only the managed link and event subscription are dropped here; the native
        /// RemoveAssociatedObserver is not called.
        /// </summary>
        protected override void OnDispose()
        {
            if (mAssociatedObserver != null)
            {
                mAssociatedObserver.OnObserverDestroyed -= OnAssociatedObserverDestroyed;
                mAssociatedObserver = null;
            }

            IsCapturing = false;

            base.OnDispose();
        }

        protected override bool DoDeactivate()
        {
            IsCapturing = false;
            return base.DoDeactivate();
        }

        private void OnAssociatedObserverDestroyed(IObserver observer)
        {
            RemoveAssociatedObserver();
        }

        private void OnObservation(IObserverComponent component, IVuObservation observation)
        {
            // Observations of any other type are ignored, and no event is raised for them.
            if (observation is IVuValidationAreaObservation validationObservation)
            {
                OnValidationUpdated?.InvokeWithExceptionHandling(validationObservation.StatusInfo, validationObservation.ValidationInfo);
            }
        }
    }
}
