/*
 * Keeps a plain list of observer behaviours. Registering appends, unregistering removes the first
 * matching entry, and Dispose empties the list. The observer argument is ignored, and duplicates
 * are allowed.
 */
using System.Collections.Generic;
using Vuforia.Internal.Observers;

namespace Vuforia
{
    internal class ObserverRegistry : IObserverRegistry
    {
        readonly IList<ObserverBehaviour> mObserverBehaviours = new List<ObserverBehaviour>();

        public IEnumerable<ObserverBehaviour> GetAllObserverBehaviours()
        {
            // Returns the live list, so later registrations show through to the caller.
            return mObserverBehaviours;
        }

        public void RegisterWithObserver(IObserver observer, ObserverBehaviour behaviour)
        {
            mObserverBehaviours.Add(behaviour);
        }

        public void UnregisterWithObserver(IObserver observer, ObserverBehaviour behaviour)
        {
            mObserverBehaviours.Remove(behaviour);
        }

        public void Dispose()
        {
            mObserverBehaviours.Clear();
        }
    }
}
