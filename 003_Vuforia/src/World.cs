using Vuforia.Internal.Core;
using Vuforia.Internal.Observers;

namespace Vuforia
{
    /// <summary>
    /// The tracked world of the scene: keeps the registry of observer behaviours and provides
    /// anchors and the illumination estimate while the engine is initialized.
    /// </summary>
    public class World
    {
        readonly IEngine mEngine;
        IObserverRegistry mObserverRegistry;

        /// <summary>
        /// Creates anchors; null while the engine is not initialized or anchors are not supported.
        /// </summary>
        internal IAnchorProvider AnchorProvider { get; private set; }

        /// <summary>
        /// The scene's lighting as the engine estimates it, updated with every illumination
        /// observation; its defaults hold until the first one.
        /// </summary>
        public IlluminationData IlluminationData { get; } = new IlluminationData();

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
            if (mEngine.IlluminationObserver != null)
            {
                mEngine.IlluminationObserver.OnIlluminationUpdated += IlluminationData.UpdateIlluminationData;
            }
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
