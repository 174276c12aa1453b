using UnityEngine;
using Vuforia.Internal.Utility;

namespace Vuforia.Internal
{
    /// <summary>
    /// Base of the default screen UIs that drive a behaviour.
    /// </summary>
    internal abstract class OverlayCanvas<T> : MonoBehaviour where T : MonoBehaviour
    {
        /// <summary>
        /// Binds the UI to the behaviour it drives. Without a behaviour the UI is hidden, so its
        /// buttons never act on nothing.
        /// </summary>
        public virtual void SetupOverlayCanvas(T behaviour)
        {
            if (behaviour == null)
            {
                Log.Warning($"{GetType().Name} has no {typeof(T).Name} to drive and is hidden.");
                gameObject.SetActive(false);
            }
        }
    }
}
