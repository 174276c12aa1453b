using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// A hit test from a point of a camera frame into the scene.
    /// </summary>
    internal struct VuHitTestConfig
    {
        /// <summary>
        /// Point in normalized image coordinates of the frame.
        /// </summary>
        public VuVector2F point;
        public IVuCameraFrame frame;
        public VuHitTestHint hint;

        /// <summary>
        /// Height of the device above the ground plane, in meters.
        /// </summary>
        public float deviceHeight;

        /// <summary>
        /// Layout passed as const VuHitTestConfig* to vuAnchorObserverHitTest.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct Internal
        {
            public VuVector2F point;
            public IntPtr frame;
            public VuHitTestHint hint;
            public float deviceHeight;

            /// <summary>
            /// Throws InvalidCastException for a frame that is not a native one.
            /// </summary>
            public static Internal Create(VuHitTestConfig config)
            {
                return new Internal
                {
                    point = config.point,
                    frame = ((VuCameraFrame)config.frame)?.NativeHandle ?? IntPtr.Zero,
                    hint = config.hint,
                    deviceHeight = config.deviceHeight
                };
            }
        }
    }
}
