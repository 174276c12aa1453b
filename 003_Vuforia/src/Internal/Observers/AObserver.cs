/*
 * Base for observers that own an ordered list of components and route each observation through
 * them. Construction registers the observer with the engine. Dispose takes effect only once: it
 * unregisters the observer, tells the components and then the OnObserverDestroyed subscribers, and
 * finally runs the OnDispose hook. Activate and Deactivate succeed at once when the observer is
 * already in the requested state; otherwise the DoActivate or DoDeactivate hook decides, and
 * components hear only of successful changes. Observations go to the handler picked by an enabled
 * filter component if there is one, otherwise through enabled processors and then enabled
 * publishers, in list order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vuforia.Internal.Core;
using Vuforia.Internal.Observations;
using Vuforia.Internal.Utility;
using Vuforia.Internal.Utility.ExtensionMethods;
using Vuforia.Utility.ExtensionMethods;

namespace Vuforia.Internal.Observers
{
    /// <summary>
    /// Base class for Vuforia observers
    /// </summary>
    internal abstract class AObserver : IObserver
    {
        /// <inheritdoc />
        public event Action<IObserver> OnObserverDestroyed;

        /// <inheritdoc />
        public abstract bool Activated { get; }

        /// <inheritdoc />
        public IList<IObserverComponent> Components { get; }

        /// <inheritdoc />
        public IList<IObserverComponent> EnabledComponents => Components.Where(c => c.Enabled).ToList();

        /// <inheritdoc />
        public int Id { get; }

        /// <inheritdoc />
        public bool IsDisposed => mDisposed;

        /// <inheritdoc />
        public IEngine Engine { get; }

        protected AObserver(IEngine engine, int id)
        {
            Components = new List<IObserverComponent>();
            Engine = engine;
            Id = id;

            // This runs before any derived constructor, so the observer is registered while
            // Components is still empty.
            Engine.RegisterObserver(this);
        }

        /// <inheritdoc />
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (mDisposed)
            {
                return;
            }

            mDisposed = true;

            Engine.UnregisterObserver(this);

            // Components are told before subscribers and before OnDispose, and the list is not
            // cleared, so OnDispose overrides can still look up their components.
            Components.ForEach(c => c.OnObserverDestroyed());

            // For an AnchorInstance, the owning AnchorObserver listens here to destroy the native
            // anchor and remove its map entry.
            OnObserverDestroyed?.InvokeWithExceptionHandling(this);

            OnDispose();
        }

        /// <summary>
        /// Use to perform cleanup when disposing, runs after OnObserverDestroyed
        /// </summary>
        protected virtual void OnDispose()
        {

        }

        /// <inheritdoc />
        public bool Activate()
        {
            if (Activated)
            {
                return true;
            }

            if (!DoActivate())
            {
                return false;
            }

            Components.ForEach(c => c.OnObserverActivated());
            return true;
        }

        /// <inheritdoc />
        public bool Deactivate()
        {
            if (!Activated)
            {
                return true;
            }

            if (!DoDeactivate())
            {
                return false;
            }

            Components.ForEach(c => c.OnObserverDeactivated());
            return true;
        }

        /// <summary>
        /// Runs before the components are notified of activation, returning false prevents activation
        /// </summary>
        protected virtual bool DoActivate()
        {
            return true;
        }

        /// <summary>
        /// Runs before the components are notified of deactivation, returning false prevents deactivation
        /// </summary>
        protected virtual bool DoDeactivate()
        {
            return true;
        }

        /// <inheritdoc />
        protected T AddComponent<T>(T component) where T : class, IObserverComponent
        {
            Components.Add(component);
            return component;
        }

        /// <inheritdoc />
        public T GetComponent<T>() where T : class, IObserverComponent
        {
            // Returns the first component in insertion order that is a T, or null, whatever its
            // Enabled flag.
            return Components.FirstOrDefault(c => c is T) as T;
        }
        /// <inheritdoc />
        public bool TryGetComponent<T>(out T component) where T : class, IObserverComponent
        {
            component = GetComponent<T>();
            return component != null;
        }

        /// <inheritdoc />
        public bool TryGetEnabledComponent<T>(out T component) where T : class, IObserverComponent
        {
            var candidateComponent = GetComponent<T>();
            // Only that first T is checked: if it is disabled, the result is null even when a
            // later T is enabled.
            component = candidateComponent != null && candidateComponent.Enabled ? candidateComponent : null;
            return component != null;
        }

        /// <inheritdoc />
        public IEnumerable<T> GetEnabledComponents<T>() where T : class, IObserverComponent
        {
            var components = new List<T>();
            foreach (var component in Components)
            {
                if (component is T typedComponent && component.Enabled)
                {
                    components.Add(typedComponent);
                }
            }

            return components;
        }

        /// <inheritdoc />
        public void PreprocessObservation(IVuObservation observation)
        {
            this.GetEnabledComponents<IObservationPreprocessComponent>().ForEach(c => c.PreprocessObservation(observation));
        }

        /// <inheritdoc />
        public void ProcessObservation(IVuObservation observation)
        {
            // An enabled filter takes over completely: the observation goes only to the active
            // observer it returns, and this observer's own processors and publishers are skipped.
            // A null handler drops the observation.
            if (TryGetEnabledComponent(out AObservationFilterComponent filterComponent))
            {
                filterComponent.GetObservationHandler(observation)?.ProcessObservation(observation);
            }
            else
            {
                // All processors finish before any publisher runs, so publishers such as
                // PosePublisherComponent read the values computed in this same pass.
                this.GetEnabledComponents<IObservationProcessorComponent>().ForEach(c => c.ProcessObservation(observation));
                this.GetEnabledComponents<IObservationPublisherComponent>().ForEach(c => c.PublishObservation(observation));
            }
        }

        private bool mDisposed;
    }
}
