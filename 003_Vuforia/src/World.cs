using Vuforia.Internal.Core;
using Vuforia.Internal.Observers;

namespace Vuforia
{
    /// <summary>
    /// The tracked world of the scene: keeps the registry of observer behaviours and provides
    /// anchors while Vuforia is initialized.
    /// </summary>
    public class World
    {
        readonly IEngine mEngine;
        IObserverRegistry mObserverRegistry;

        /// <summary>
        /// Creates anchors; null while Vuforia is not initialized or anchors are not supported.
        /// </summary>
        internal IAnchorProvider AnchorProvider { get; private set; }

        internal World(IEngine engine)
        {
            mEngine = engine;
        }

        /// <summary>
        /// Called once the engine is initialized, with the registry of this run.
        /// </summary>
        internal void Init(IObserverRegistry observerRegistry)
        {
            mObserverRegistry = observerRegistry;
            AnchorProvider = mEngine.AnchorObserver != null ? new AnchorProvider(mEngine.AnchorObserver) : null;
        }

        internal void Deinit()
        {
            mObserverRegistry?.Dispose();
            mObserverRegistry = null;
            AnchorProvider = null;
        }

        /// <summary>
        /// Behaviours that register before Init are not recorded.
        /// </summary>
        internal void ObserverBehaviourCreated(IObserver observer, ObserverBehaviour observerBehaviour)
        {
            mObserverRegistry?.RegisterWithObserver(observer, observerBehaviour);
        }

        internal void ObserverBehaviourDestroyed(IObserver observer, ObserverBehaviour observerBehaviour)
        {
            mObserverRegistry?.UnregisterWithObserver(observer, observerBehaviour);
        }
    }
}
