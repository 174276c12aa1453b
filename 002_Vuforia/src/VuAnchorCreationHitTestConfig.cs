using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Creates an anchor at the pose of a hit-test result.
    /// </summary>
    internal struct VuAnchorCreationHitTestConfig
    {
        public IVuHitTest hitTest;

        /// <summary>
        /// Layout passed as const VuAnchorCreationHitTestConfig* to
        /// vuAnchorObserverCreateAnchorWithHitTest.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct Internal
        {
            public IntPtr hitTest;

            /// <summary>
            /// Throws InvalidCastException for a hit test that is not a native one.
            /// </summary>
            public static Internal Create(VuAnchorCreationHitTestConfig config)
            {
                return new Internal { hitTest = ((VuHitTest)config.hitTest)?.NativeHandle ?? IntPtr.Zero };
            }
        }
    }
}
