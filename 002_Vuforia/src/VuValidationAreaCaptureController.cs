using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Creates captures of validation data for validation areas.
    /// </summary>
    internal class VuValidationAreaCaptureController : VuController, IVuValidationAreaCaptureController
    {
#region public_methods
        public IVuValidationAreaCapture CreateValidationAreaCapture(VuValidationAreaCaptureConfig config, out VuValidationAreaCaptureCreationError error)
        {
            var nativeConfig = VuValidationAreaCaptureConfig.Internal.Create(config);
            if (vuValidationAreaCaptureControllerCreateValidationAreaCapture(mNativeHandle, ref nativeConfig, out var captureHandle, out error) == VuResult.SUCCESS)
            {
                error = VuValidationAreaCaptureCreationError.NONE;
                return new VuValidationAreaCapture(captureHandle);
            }

            return null;
        }

        internal static VuValidationAreaCaptureController Create(VuEngine engine)
        {
            if (vuEngineGetValidationAreaCaptureController(engine.NativeHandle, out var nativeHandle) != VuResult.SUCCESS)
                throw new Exception("Failed to retrieve validation area capture controller");

            return new VuValidationAreaCaptureController(engine, nativeHandle);
        }
#endregion // public_methods

        private VuValidationAreaCaptureController(VuEngine engine, IntPtr nativeHandle) : base(engine, nativeHandle)
        {
        }

#region PInvoke
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineGetValidationAreaCaptureController(IntPtr engineHandle, out IntPtr controllerHandle);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuValidationAreaCaptureControllerCreateValidationAreaCapture(IntPtr controllerHandle, [In] ref VuValidationAreaCaptureConfig.Internal config, out IntPtr captureHandle, out VuValidationAreaCaptureCreationError error);
#endregion // PInvoke
    }
}
