using System;
using System.Threading;

namespace Vuforia.Internal.Core
{
    /// <summary>
    /// The Unity life cycle events the engine listens to, raised by a MonoBehaviour on Unity's
    /// main thread.
    /// </summary>
    interface IUnityLifeCycleListener
    {
        event Action UpdateEvent;
        event Action<bool> OnApplicationPauseEvent;

        /// <summary>
        /// Raised when the listener is destroyed, which happens when the application quits.
        /// </summary>
        event Action OnApplicationQuitDestroyEvent;

        /// <summary>
        /// The synchronization context of Unity's main thread, used to post work back to it.
        /// </summary>
        SynchronizationContext UnitySynchronizationContext { get; }
    }
}
