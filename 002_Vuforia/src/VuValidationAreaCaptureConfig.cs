using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Capture of validation data for a validation area, written to a directory.
    /// </summary>
    internal class VuValidationAreaCaptureConfig
    {
        public IVuValidationAreaObserver validationAreaObserver = null;
        public string captureDirectory = "";
        public VuBool start = VuBool.TRUE;

        /// <summary>
        /// Layout passed as const VuValidationAreaCaptureConfig* to vuValidationAreaCaptureControllerCreateValidationAreaCapture.
        /// The strings are ANSI copies valid only during the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct Internal
        {
            public IntPtr validationAreaObserver;
            [MarshalAs(UnmanagedType.LPStr)]
            public string captureDirectory;
            public VuBool start;

            public static Internal Create(VuValidationAreaCaptureConfig config)
            {
                // A null observer becomes IntPtr.Zero; an observer of another type throws
                // InvalidCastException.
                return new Internal
                {
                    validationAreaObserver = ((VuValidationAreaObserver)config.validationAreaObserver)?.NativeHandle ?? IntPtr.Zero,
                    captureDirectory = config.captureDirectory,
                    start = config.start
                };
            }
        }
    }
}
