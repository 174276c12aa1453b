using Vuforia.Internal.Utility;
using Vuforia.Internal.VuforiaDriver;

namespace Vuforia.Internal.Core
{
    // Static instances which need to be cleared on startup, stored here for consistency.
    static class StaticInstances
    {
        /// <summary>
        /// Sets each shared singleton back to null, so the next access starts fresh rather than
        /// reusing state from an earlier play session.
        /// </summary>
        internal static void Clear()
        {
            CoreDependencies.Instance = null;
            Log.Instance = null;
            UnityDriver.Instance = null;
            VuforiaConfiguration.Instance = null;
            VuforiaApplication.Instance = null;
        }
    }
}
