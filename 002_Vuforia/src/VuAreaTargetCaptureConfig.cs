using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Capture of an environment for a new area target, tracked with the device pose observer.
    /// </summary>
    internal class VuAreaTargetCaptureConfig
    {
        public IVuObserver devicePoseObserver = null;
        public VuBool start = VuBool.TRUE;

        /// <summary>
        /// Layout passed as const VuAreaTargetCaptureConfig* to vuAreaTargetCaptureControllerCreateAreaTargetCapture.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct Internal
        {
            public IntPtr devicePoseObserver;
            public VuBool start;

            public static Internal Create(VuAreaTargetCaptureConfig config)
            {
                // A null observer becomes IntPtr.Zero; an observer of another type throws
                // InvalidCastException.
                return new Internal
                {
                    devicePoseObserver = ((VuDevicePoseObserver)config.devicePoseObserver)?.NativeHandle ?? IntPtr.Zero,
                    start = config.start
                };
            }
        }
    }
}
