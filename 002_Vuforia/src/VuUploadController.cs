/*
 * Wraps the engine's upload controller handle. Create asks the engine for the handle and throws if
 * it cannot get one. CreateValidationAreaCaptureUpload converts the managed config into its native
 * layout, passes it by reference for the native call to read, and wraps the returned handle in a
 * VuValidationAreaCaptureUpload.
 */
using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Creates uploads of captured data to the service the credentials belong to.
    /// </summary>
    internal class VuUploadController : VuController, IVuUploadController
    {
#region public_methods
        public IVuValidationAreaCaptureUpload CreateValidationAreaCaptureUpload(VuValidationAreaCaptureUploadConfig config, out VuValidationAreaCaptureUploadCreationError error)
        {
            // The config is converted into its Internal layout first, because the native call
            // reads that struct through a reference.
            var nativeConfig = VuValidationAreaCaptureUploadConfig.Internal.Create(config);
            // On success the error is forced to NONE; on failure null is returned and error keeps
            // the native code.
            if (vuUploadControllerCreateValidationAreaCaptureUpload(mNativeHandle, ref nativeConfig, out var uploadHandle, out error) == VuResult.SUCCESS)
            {
                error = VuValidationAreaCaptureUploadCreationError.NONE;
                return new VuValidationAreaCaptureUpload(uploadHandle);
            }

            return null;
        }

        internal static VuUploadController Create(VuEngine engine)
        {
            // Any result other than SUCCESS throws, so the constructor only ever receives a handle
            // the engine returned.
            if (vuEngineGetUploadController(engine.NativeHandle, out var nativeHandle) != VuResult.SUCCESS)
                throw new Exception("Failed to retrieve upload controller");

            return new VuUploadController(engine, nativeHandle);
        }
#endregion // public_methods

        private VuUploadController(VuEngine engine, IntPtr nativeHandle) : base(engine, nativeHandle)
        {
        }

#region PInvoke
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineGetUploadController(IntPtr engineHandle, out IntPtr controllerHandle);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuUploadControllerCreateValidationAreaCaptureUpload(IntPtr controllerHandle, [In] ref VuValidationAreaCaptureUploadConfig.Internal config, out IntPtr uploadHandle, out VuValidationAreaCaptureUploadCreationError error);
#endregion // PInvoke
    }
}
