using System.Collections.Generic;
using Vuforia.Internal.Observers;

namespace Vuforia.Internal.Simulator
{
    /// <summary>
    /// The observer registry of simulator play mode: besides listing the behaviours, it gives each
    /// registered observer a simulated object and hands it to the simulated observation provider.
    /// </summary>
    internal class SimulatedObserverRegistry : IObserverRegistry
    {
        readonly ObserverRegistry mObserverRegistry = new ObserverRegistry();
        readonly ISimulatedObjectFactory mSimulatedObjectFactory;
        readonly SimulatedObservationProvider mSimulatedObservationProvider;

        readonly Dictionary<ObserverBehaviour, ISimulatedObject> mSimulatedObjects =
            new Dictionary<ObserverBehaviour, ISimulatedObject>();

        readonly Dictionary<ObserverBehaviour, IObserver> mObservers = new Dictionary<ObserverBehaviour, IObserver>();

        public SimulatedObserverRegistry(ISimulatedObjectFactory simulatedObjectFactory,
            SimulatedObservationProvider simulatedObservationProvider)
        {
            mSimulatedObjectFactory = simulatedObjectFactory;
            mSimulatedObservationProvider = simulatedObservationProvider;
        }

        public IEnumerable<ObserverBehaviour> GetAllObserverBehaviours()
        {
            return mObserverRegistry.GetAllObserverBehaviours();
        }

        /// <summary>
        /// A behaviour of a type the simulator does not support is listed, but gets no simulated
        /// object.
        /// </summary>
        public void RegisterWithObserver(IObserver observer, ObserverBehaviour behaviour)
        {
            mObserverRegistry.RegisterWithObserver(observer, behaviour);

            if (mSimulatedObjects.ContainsKey(behaviour))
            {
                return;
            }

            var simulatedObject = mSimulatedObjectFactory.CreateSimulatedObject(behaviour);
            if (simulatedObject == null)
            {
                return;
            }

            mSimulatedObjects.Add(behaviour, simulatedObject);
            mObservers.Add(behaviour, observer);
            mSimulatedObservationProvider.RegisterSimulatedObject(observer, simulatedObject);
        }

        public void UnregisterWithObserver(IObserver observer, ObserverBehaviour behaviour)
        {
            mObserverRegistry.UnregisterWithObserver(observer, behaviour);
            RemoveSimulatedObject(behaviour);
        }

        public void Dispose()
        {
            foreach (var behaviour in new List<ObserverBehaviour>(mSimulatedObjects.Keys))
            {
                RemoveSimulatedObject(behaviour);
            }

            mObserverRegistry.Dispose();
        }

        /// <summary>
        /// The simulated copy is destroyed, unless it is the behaviour's own GameObject, as for the
        /// device pose.
        /// </summary>
        void RemoveSimulatedObject(ObserverBehaviour behaviour)
        {
            if (!mSimulatedObjects.TryGetValue(behaviour, out var simulatedObject))
            {
                return;
            }

            mSimulatedObservationProvider.UnregisterSimulatedObject(mObservers[behaviour]);
            mSimulatedObjects.Remove(behaviour);
            mObservers.Remove(behaviour);

            var simulatedTransform = simulatedObject.GetSimulatedObjectTransform();
            if (simulatedObject is SimulatedObject destroyable &&
                (behaviour == null || simulatedTransform != behaviour.transform))
            {
                destroyable.Destroy();
            }
        }
    }
}
