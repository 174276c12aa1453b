/*
 * Forwards every observation it is asked to publish to OnObservation subscribers, unchanged and
 * with itself as the sender; with no subscribers the call does nothing. AObserver calls it during
 * its publisher pass.
 */
using System;

namespace Vuforia.Internal.Observers
{
    /// <summary>
    /// Vuforia implementation of ObservationPublisherComponent
    /// </summary>
    internal class ObservationPublisherComponent : AObserverComponent, IObservationPublisherComponent
    {
        public event Action<IObserverComponent, IVuObservation> OnObservation;

        /// <summary>
        /// Constructor
        /// </summary>
        public ObservationPublisherComponent(IObserver observer) : base(observer)
        {
        }

        /// <inheritdoc />
        public void PublishObservation(IVuObservation observation)
        {
            OnObservation?.Invoke(this, observation);
        }
    }
}
