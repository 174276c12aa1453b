using System;

namespace Vuforia.Internal.Observers
{
    /// <summary>
    /// Base class for an observation filter component.
    /// </summary>
    internal abstract class AObservationFilterComponent : AObserverComponent
    {
        internal AObservationFilterComponent(IObserver observer) : base(observer)
        {
        }

        /// <inheritdoc />
        public IObserver GetObservationHandler(IVuObservation observation)
        {
            // A missing or inactive handler drops the observation.
            var observationHandler = GetObservationHandlerInternal(observation);
            if (observationHandler == null ||
                !observationHandler.Activated)
            {
                // handler not found or not active, we will ignore this observation
                return null;
            }

            return observationHandler;
        }

        protected abstract IObserver GetObservationHandlerInternal(IVuObservation observation);
    }
}
