/*
 * Chooses the observer registry for an engine. It returns a simulated registry bound to the first
 * SimulatedObservationProvider among the engine's observation providers, or a plain
 * ObserverRegistry if there is none.
 */
using Vuforia.Internal.Core;
using Vuforia.Internal.Observations;
using Vuforia.Internal.Simulator;

namespace Vuforia
{
    class ObserverRegistryFactory
    {
        public IObserverRegistry CreateObserversRegistry(IEngine engine)
        {
            foreach (IObservationProvider observationProvider in engine.ObservationProviders)
            {
                if (observationProvider is SimulatedObservationProvider simulatedObservationProvider)
                {
                    return new SimulatedObserverRegistry(new SimulatedObjectFactory(), simulatedObservationProvider);
                }
            }

            return new ObserverRegistry();
        }
    }
}
