using UnityEngine;
using System;
using System.Linq;

namespace Vuforia.Internal.Observers
{
    using Utility;
    using System.Collections.Generic;
    using Vuforia.Utility.ExtensionMethods;

    class BarcodeObserver : ANativeObserver
    {
        readonly IVuBarcodeObserver mBarcodeObserver;
        HashSet<BarcodeBehaviour.BarcodeType> mObservedTypes;

        public event Action<BarcodeInstanceData> OnBarcodeObserved;

        /// Provides the Barcode Types this Barcode Observer has observed
        public HashSet<BarcodeBehaviour.BarcodeType> ObservedTypes
        {
            get
            {
                // The observed types are read from the native observer once and cached; later
                // changes there are not reflected.
                if (mObservedTypes == null)
                {
                    mObservedTypes = new HashSet<BarcodeBehaviour.BarcodeType>(
                        mBarcodeObserver.ObservedTypes.Select(type => type.ToBarcodeType()));
                }
                return mObservedTypes;
            }
        }
        /// Provides the DetectionMode of the Barcode observer this observer follows
        public bool DetectMultipleBarcodes => mBarcodeObserver.DetectionMode == VuBarcodeDetectionMode.MULTIPLE;

        /// Constructor
        public BarcodeObserver(
            Core.IEngine engine,
            IVuBarcodeObserver vuObserver) : base(engine, vuObserver)
        {
            mBarcodeObserver = vuObserver;
            var publisher = AddComponent<ObservationPublisherComponent>(
                new ObservationPublisherComponent(this));
            publisher.OnObservation += OnObservation;
        }

        /// Called when this barcode observed is being disposed/destroyed
        protected override void OnDispose()
        {
            var publisher = GetComponent<ObservationPublisherComponent>();
            publisher.OnObservation -= OnObservation;
            base.OnDispose();
        }

        /// Event driven function that is called when this barcode observer has
        /// generated an observation
        void OnObservation(IObserverComponent component, IVuObservation observation)
        {
            var vuBarcodeObservation = (IVuBarcodeObservation)observation;
            VuBarcodeObservationInfo info = vuBarcodeObservation.Info;
            VuBarcodeObservationInstanceInfo instanceInfo = vuBarcodeObservation.InstanceInfo;
            var barcodeInstanceData = new BarcodeInstanceDataImpl(info.id, instanceInfo.type.ToBarcodeType(), instanceInfo.buffer,
                instanceInfo.vertices.Select(v => new Vector3(v.x, v.y, 0)).ToArray());
            OnBarcodeObserved?.InvokeWithExceptionHandling(barcodeInstanceData);
        }
    }
}
