/*
 * Adapts a native IVuObserver to the AObserver base. The observer takes the wrapped observer's Id
 * and reads Activated from it. Activation and deactivation are forwarded to it, so components are
 * notified only when the native call succeeds. Disposal releases the wrapped observer before the
 * base cleanup runs.
 */
using Vuforia.Internal.Core;

namespace Vuforia.Internal.Observers
{
    /// <summary>
    /// Base class for IVuObserver wrapper observers
    /// </summary>
    internal abstract class ANativeObserver : AObserver
    {
        public IVuObserver VuObserver { get; private set; }

        public override bool Activated => VuObserver.Activated;

        protected ANativeObserver(IEngine engine, IVuObserver vuObserver) : base(engine, vuObserver.Id)
        {
            VuObserver = vuObserver;
        }

        /// <inheritdoc />
        protected override void OnDispose()
        {
            VuObserver.Dispose();
            VuObserver = null;

            base.OnDispose();
        }

        /// <inheritdoc />
        protected override bool DoActivate()
        {
            return VuObserver.Activate();
        }

        /// <inheritdoc />
        protected override bool DoDeactivate()
        {
            return VuObserver.Deactivate();
        }
    }
}
