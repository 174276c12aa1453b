/*
 * Base for observer components that keep an Enabled flag, which starts as true, and call OnEnabled
 * or OnDisabled only when the flag actually changes. The component also caches the observer's
 * activation state from construction. Each time Enabled changes, it compares that cache with the
 * observer's current state and calls OnObserverActivated or OnObserverDeactivated if they differ.
 */
using Vuforia.Internal.Observations;

namespace Vuforia.Internal.Observers
{
    /// <summary>
    /// Base class for observer components
    /// </summary>
    internal abstract class AObserverComponent : IObserverComponent
    {
        /// <inheritdoc />
        public IObserver Observer { get; }

        public bool Enabled
        {
            get => mEnabled;

            set
            {
                if (mEnabled == value)
                {
                    return;
                }

                // This runs before the new Enabled value is stored, so the activation hooks see
                // the old value; TargetStatusFromPoseInfoComponent.OnObserverDeactivated checks
                // Enabled.
                OnObserverActivatedChanged();

                mEnabled = value;
                
                if (mEnabled)
                {
                    OnEnabled();
                }
                else
                {
                    OnDisabled();
                }
            }
        }

        protected AObserverComponent(IObserver observer)
        {
            Observer = observer;
            mObservableActivated = observer.Activated;
        }

        private void OnObserverActivatedChanged()
        {
            if (mObservableActivated == Observer.Activated)
            {
                return;
            }

            mObservableActivated = Observer.Activated;

            if( mObservableActivated )
            {
                OnObserverActivated();
            }
            else
            {
                OnObserverDeactivated();
            }
        }

        /// <inheritdoc />
        public virtual void OnObserverActivated() { }

        /// <inheritdoc />
        public virtual void OnObserverDeactivated() { }
        
        /// <inheritdoc />
        public virtual void OnObserverDestroyed() { }

        protected virtual void OnEnabled() { }

        protected virtual void OnDisabled() { }

        private bool mEnabled = true;

        private bool mObservableActivated;
    }
}
