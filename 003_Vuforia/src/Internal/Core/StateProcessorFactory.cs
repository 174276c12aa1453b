/*
 * Creates a StateProcessor and passes the providers and offset calculator straight through, so
 * callers depend only on IStateProcessorFactory.
 */
using System.Collections.Generic;
using Vuforia.Internal.Observations;
using Vuforia.Internal.Observers;

namespace Vuforia.Internal.Core
{
    class StateProcessorFactory : IStateProcessorFactory
    {
        public IStateProcessor CreateStateProcessor(IList<IObservationProvider> observationProviders, IObserverOffsetCalculator offsetCalculator)
        {
            return new StateProcessor(observationProviders, offsetCalculator);
        }
    }
}
