/*
 * Minimal IVuObserver that takes its Id from the engine's UniqueIDProvider and only tracks an
 * Activated flag.
 */
using System;
using Vuforia.Internal.Core;
using Vuforia.Internal.Utility;

namespace Vuforia.Internal.Observers
{
    /// <summary>
    /// Base class for PlayMode implementation of IVuObserver
    /// </summary>
    internal abstract class AVuObserver : IVuObserver
    {
        public int Id { get; }

        public abstract VuObserverType ObserverType { get; }

        public bool Activated { get; private set; }

        protected AVuObserver(IEngine engine)
        {
            Id = engine.UniqueIDProvider.GetID();
        }

        /// <inheritdoc />
        public virtual void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        /// <inheritdoc />
        public bool Activate()
        {
            // Unlike AObserver.Activate, activating twice counts as an error here: it logs and
            // returns false instead of reporting success. Deactivate treats an already inactive
            // observer the same way.
            if (Activated)
            {
                Log.Error("Observer is already active");
                return false;
            }

            Activated = true;
            return true;
        }

        /// <inheritdoc />
        public bool Deactivate()
        {
            if (!Activated)
            {
                Log.Error("Observer is not active");
                return false;
            }

            Activated = false;
            return true;
        }
    }
}
