/*
 * Converts each native illumination observation into IlluminationInfo and raises
 * OnIlluminationUpdated with it.
 */
using System;
using Vuforia.Internal.Core;
using Vuforia.Utility.ExtensionMethods;

namespace Vuforia.Internal.Observers
{
    internal class IlluminationObserver : ANativeObserver
    {
        public IlluminationObserver(Core.IEngine engine, IVuObserver vuObserver)
            : base(engine, vuObserver)
        {
            // Observations arrive only through this publisher component's event.
            var publisherComp = AddComponent(new ObservationPublisherComponent(this));
            publisherComp.OnObservation += OnObservation;
        }

        public event Action<IlluminationInfo> OnIlluminationUpdated;

        private void OnObservation(IObserverComponent component, IVuObservation observation)
        {
            // The cast throws InvalidCastException if an observation of another kind is published.
            var illuminationInfo = ((IVuIlluminationObservation)observation).Info.ToIlluminationInfo();
            OnIlluminationUpdated?.Invoke(illuminationInfo);
        }
    }
}
