using System;

namespace Vuforia
{
    /// <summary>
    /// Base of the engine's controllers. A controller is fetched once per engine, cached by
    /// VuEngine.GetController, and belongs to the engine: it is never destroyed on its own.
    /// </summary>
    internal abstract class VuController
    {
        #region Fields

        // Native controller handle, valid as long as the engine
        protected readonly IntPtr mNativeHandle;

        #endregion

        #region Constructor

        /// <summary>
        /// The handle is valid as long as the given engine; the controller keeps no other state.
        /// </summary>
        protected VuController(VuEngine engine, IntPtr nativeHandle)
        {
            mNativeHandle = nativeHandle;
        }

        #endregion
    }
}
