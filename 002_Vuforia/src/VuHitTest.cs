using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// One hit-test result. The native result belongs to its hit-test list and is valid until the
    /// list is disposed.
    /// </summary>
    internal class VuHitTest : IVuHitTest
    {
        #region Fields

        private readonly IntPtr mNativeHandle;

        #endregion

        #region Properties

        /// <summary>
        /// Native hit-test handle, used to create an anchor at the hit.
        /// </summary>
        public IntPtr NativeHandle => mNativeHandle;

        /// <summary>
        /// Pose of the hit in world coordinates; read on each access.
        /// </summary>
        public VuMatrix44F Pose => ValueAccessUtils.GetStructValue<VuMatrix44F>(mNativeHandle, vuHitTestGetPose);

        #endregion

        #region Constructor

        internal VuHitTest(IntPtr nativeHandle)
        {
            mNativeHandle = nativeHandle;
        }

        #endregion

        #region Native functions

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuHitTestGetPose(IntPtr hitTestHandle, out VuMatrix44F pose);

        #endregion
    }
}
