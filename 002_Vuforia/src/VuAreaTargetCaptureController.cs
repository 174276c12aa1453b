/*
 * Gets the engine's Area Target capture controller from VuforiaEngine and uses it to create
 * capture objects. The static Create method must run first to get the controller handle.
 * CreateAreaTargetCapture then converts a managed config, asks the native controller for a new
 * capture and wraps the returned handle in a VuAreaTargetCapture. On failure it returns null with
 * the native error.
 */
using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    internal class VuAreaTargetCaptureController : VuController,
                                                          IVuAreaTargetCaptureController
    {
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        static extern VuResult vuEngineGetAreaTargetCaptureController(System.IntPtr engine, out System.IntPtr controller);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuAreaTargetCaptureControllerCreateAreaTargetCapture(System.IntPtr controller, [In] ref VuAreaTargetCaptureConfig.Internal config, out System.IntPtr capture, out VuAreaTargetCaptureCreationError error);

        internal static VuAreaTargetCaptureController Create(VuEngine engine)
        {
            // Only FAILED throws here; any other non-success result still wraps whatever
            // handle came back.
            if (vuEngineGetAreaTargetCaptureController(engine.NativeHandle, out var nativeHandle) ==
                VuResult.FAILED)
            {
                throw new Exception("Failed to retrieve Area Target capture controller");
            }

            return new VuAreaTargetCaptureController(engine, nativeHandle);
        }

        /// <summary>
        /// The constructor is private, so Create is the only way to build an instance; the base
        /// VuController receives the engine and handle that CreateAreaTargetCapture later uses as
        /// mNativeHandle.
        /// </summary>
        VuAreaTargetCaptureController(VuEngine engine, System.IntPtr nativeHandle)
            : base(engine, nativeHandle) { }

        public IVuAreaTargetCapture CreateAreaTargetCapture(VuAreaTargetCaptureConfig config, out VuAreaTargetCaptureCreationError error)
        {
            var internalConfig = VuAreaTargetCaptureConfig.Internal.Create(config);

            if (vuAreaTargetCaptureControllerCreateAreaTargetCapture(mNativeHandle, ref internalConfig, out var nativeHandle, out error) == VuResult.SUCCESS)
            {
                // The error is forced to NONE on success, and each successful call returns a new
                // wrapper object.
                error = VuAreaTargetCaptureCreationError.NONE;
                return new VuAreaTargetCapture(nativeHandle);
            }

            return null;
        }
    }
}
