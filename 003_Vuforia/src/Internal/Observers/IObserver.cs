using System;

namespace Vuforia.Internal.Observers
{
    /// <summary>
    /// An observer registered with the engine. It is built from components that preprocess,
    /// process and publish the observations addressed to its id.
    /// </summary>
    internal interface IObserver : IDisposable
    {
        /// <summary>
        /// Raised once when the observer is disposed.
        /// </summary>
        event Action<IObserver> OnObserverDestroyed;

        /// <summary>
        /// The id that observations carry as their observer id.
        /// </summary>
        int Id { get; }

        bool Activated { get; }

        /// <summary>
        /// Returns false if the observer could not be activated. Activating an active observer
        /// succeeds.
        /// </summary>
        bool Activate();

        bool Deactivate();

        /// <summary>
        /// Returns the first component assignable to T, or null.
        /// </summary>
        T GetComponent<T>() where T : class, IObserverComponent;

        bool TryGetComponent<T>(out T component) where T : class, IObserverComponent;

        /// <summary>
        /// Runs before the world origin offset of the frame is computed.
        /// </summary>
        void PreprocessObservation(IVuObservation observation);

        /// <summary>
        /// Runs after the world origin offset of the frame is set.
        /// </summary>
        void ProcessObservation(IVuObservation observation);
    }

    /// <summary>
    /// An observer of one named target.
    /// </summary>
    internal interface IObserverWithName : IObserver
    {
        string Name { get; }
    }
}
