using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Render data of a state, read once when the wrapper is built.
    /// </summary>
    internal class VuRenderState : IVuRenderState
    {
        /// <summary>
        /// Layout filled by vuStateGetRenderState. vbMesh points to a VuMesh owned by the state.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct Internal
        {
            public VuVector4I viewport;
            public VuMatrix44F vbProjectionMatrix;
            public IntPtr vbMesh;
            public VuMatrix44F viewMatrix;
            public VuMatrix44F projectionMatrix;
        }

        #region Fields

        private readonly Internal mRenderState;

        #endregion

        #region Properties

        public VuVector4I Viewport => mRenderState.viewport;

        public VuMatrix44F VBProjectionMatrix => mRenderState.vbProjectionMatrix;

        /// <summary>
        /// Copied from native memory on each read; an empty mesh when the state has none.
        /// </summary>
        public VuMesh VBMesh => mRenderState.vbMesh == IntPtr.Zero
            ? new VuMesh()
            : Marshal.PtrToStructure<VuMesh>(mRenderState.vbMesh);

        public VuMatrix44F ViewMatrix => mRenderState.viewMatrix;

        public VuMatrix44F ProjectionMatrix => mRenderState.projectionMatrix;

        #endregion

        #region Constructor

        internal VuRenderState(VuState state)
        {
            if (vuStateGetRenderState(state.NativeHandle, out mRenderState) == VuResult.FAILED)
                throw new Exception("Failed to retrieve render state from state");
        }

        #endregion

        #region Native functions

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuStateGetRenderState(IntPtr stateHandle, out Internal renderState);

        #endregion
    }
}
