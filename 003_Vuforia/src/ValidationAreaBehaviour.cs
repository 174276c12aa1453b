/*
 * Trackable behaviour for a validation area. From a serialized template image it asks the engine's
 * observer factory for a ValidationAreaObserver. It then forwards that observer's updates to
 * OnValidationInfoUpdateReceived as ValidationInfo values, keeping the observer field and the
 * subscription in step.
 */
using System;
using UnityEngine;
using Vuforia.Internal.Core;
using Vuforia.Internal.Observers;
using Vuforia.Internal.Utility;
using Vuforia.Utility.ExtensionMethods;

namespace Vuforia
{
    public class ValidationAreaBehaviour : DataSetTrackableBehaviour
    {
        [SerializeField] private ValidationAreaPreview mPreview = null;
        [SerializeField] private Texture2D mTemplateImage = null;
        [SerializeField] private string mTemplateLabel = "";

        private ValidationAreaObserver mValidationAreaObserver;
        [SerializeField]
        public Action<ValidationAreaBehaviour, ValidationInfo> OnValidationInfoUpdateReceived;

        /// <summary>
        /// Vector3.zero while no observer is registered, whether before registration or after
        /// unregistration.
        /// </summary>
        public Vector3 AreaSize => mValidationAreaObserver?.Size ?? Vector3.zero;

        internal override void AddPreview()
        {
            // Repeated calls keep the first preview instead of adding another component.
            if (mPreview != null)
                return;

            mPreview = gameObject.AddComponent<ValidationAreaPreview>();
            mPreview.Initialize(this);
        }

        private protected override void RegisterObserverInternal(IObserver observer)
        {
            base.RegisterObserverInternal(observer);

            // The cast throws InvalidCastException for any other observer type; the trackable name
            // is then taken from the observer.
            mValidationAreaObserver = (ValidationAreaObserver)observer;
            mTrackableName = mValidationAreaObserver.Name;
            mValidationAreaObserver.OnValidationUpdated += OnValidationInfoUpdate;
        }

        private protected override void UnregisterObserverInternal(IObserver replaceByObserver)
        {
            if (mValidationAreaObserver != null)
            {
                // Unsubscribing and clearing the field means later observer updates no longer
                // reach the event, and AreaSize falls back to zero.
                mValidationAreaObserver.OnValidationUpdated -= OnValidationInfoUpdate;
                mValidationAreaObserver = null;
            }

            base.UnregisterObserverInternal(replaceByObserver);
        }

        protected override void CreateFromSerializedTarget()
        {
            IObserverFactory factory = CoreDependencies.Instance.Engine.ObserverFactory;

            if (mTemplateImage != null)
            {
                CreateObserverFromImage(factory);
            }
        }

        private void CreateObserverFromImage(IObserverFactory factory)
        {
            Log.Info("Creating observer: " + TargetName);

            // This is null in play mode, so the observer is then created without a device
            // observer.
            DeviceObserver device = GetDeviceObserverForValidationAreas();

            ValidationAreaObserver observer =
                factory.CreateValidationAreaObserver(device, mTemplateImage, mTemplateLabel, TargetName);

            RegisterObserver(observer);
        }

        private void OnValidationInfoUpdate(VuValidationAreaObservationStatusInfo statusInfo, VuValidationAreaObservationValidationInfo info)
        {
            // statusInfo is unused; only the validation info is converted and passed on, with this
            // behaviour as the sender.
            OnValidationInfoUpdateReceived?.Invoke(this, info.ToValidationInfo());
        }

        internal static DeviceObserver GetDeviceObserverForValidationAreas()
        {
            return VuforiaRuntimeUtilities.IsPlayMode() ? null : CoreDependencies.Instance.Engine.DeviceObserver;
        }
    }
}
