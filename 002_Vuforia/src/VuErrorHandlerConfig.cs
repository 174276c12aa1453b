using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Engine error callback, passed as const VuErrorHandlerConfig* to
    /// vuEngineConfigSetAddErrorHandlerConfig. The delegate becomes a Cdecl function pointer; the
    /// config set keeps this config, and with it the delegate, alive.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class VuErrorHandlerConfig : IVuEngineConfig
    {
        public VuErrorHandlerNative errorHandler;

        /// <summary>
        /// Handed back unchanged to every call of errorHandler.
        /// </summary>
        public IntPtr clientData = IntPtr.Zero;
    }
}
