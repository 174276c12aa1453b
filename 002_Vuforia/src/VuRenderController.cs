/*
 * Gives managed access to the engine's render controller, whose handle is obtained in Create. The
 * render view config and the video background view info are read as structs on each access. The
 * near and far planes are read and written as a pair. Each setter passes its value to the native
 * controller and reports the result as a bool.
 */
using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Render settings of the engine: the render view, the video background viewport and the
    /// clipping planes of the projection matrices in each render state.
    /// </summary>
    internal class VuRenderController : VuController, IVuRenderController
    {
#region public_methods
        /// <summary>
        /// Returns a copy of the native struct, so changes to it reach the native side only through
        /// SetRenderViewConfig.
        /// </summary>
        public VuRenderViewConfig RenderViewConfig =>
            ValueAccessUtils.GetStructValue<VuRenderViewConfig>(mNativeHandle, vuRenderControllerGetRenderViewConfig);

        public VuVideoBackgroundViewInfo VideoBackgroundViewInfo =>
            ValueAccessUtils.GetStructValue<VuVideoBackgroundViewInfo>(mNativeHandle, vuRenderControllerGetVideoBackgroundViewInfo);

        /// <summary>
        /// Item1 is the near plane, Item2 the far plane.
        /// </summary>
        public Tuple<float, float> ProjectionMatrixNearFar
        {
            get
            {
                // Only FAILED throws. For example, with planes at 0.05 and 5000, the result is a
                // Tuple of (0.05, 5000).
                if (vuRenderControllerGetProjectionMatrixNearFar(mNativeHandle, out float near, out float far) == VuResult.FAILED)
                    throw new Exception("Failed to retrieve value");
                return new Tuple<float, float>(near, far);
            }
        }

        public bool SetRenderViewConfig(VuRenderViewConfig rvConfig)
        {
            // rvConfig is a by-value copy, and [In] keeps native changes from being copied back,
            // so the caller's struct is left unchanged whatever the native side does.
            return ConversionUtils.ToBool(vuRenderControllerSetRenderViewConfig(mNativeHandle, ref rvConfig));
        }

        public bool SetProjectionMatrixNearFar(Tuple<float, float> nearFar)
        {
            // A null nearFar throws NullReferenceException at Item1, before any native call is
            // made. The two values are not compared here, so their order is left to the native
            // side.
            return ConversionUtils.ToBool(vuRenderControllerSetProjectionMatrixNearFar(mNativeHandle, nearFar.Item1, nearFar.Item2));
        }

        public bool SetVideoBackgroundViewportMode(VuVideoBackgroundViewportMode vbMode)
        {
            return ConversionUtils.ToBool(vuRenderControllerSetVideoBackgroundViewportMode(mNativeHandle, vbMode));
        }

        internal static VuRenderController Create(VuEngine engine)
        {
            // Any result other than SUCCESS throws. Because the constructor is private and called
            // only here, every VuRenderController holds a handle the engine returned.
            if (vuEngineGetRenderController(engine.NativeHandle, out var nativeHandle) != VuResult.SUCCESS)
                throw new Exception("Failed to retrieve render controller");

            return new VuRenderController(engine, nativeHandle);
        }
#endregion // public_methods

        private VuRenderController(VuEngine engine, IntPtr nativeHandle) : base(engine, nativeHandle)
        {
        }

#region PInvoke
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineGetRenderController(IntPtr engineHandle, out IntPtr controllerHandle);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuRenderControllerGetRenderViewConfig(IntPtr controllerHandle, out VuRenderViewConfig config);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuRenderControllerSetRenderViewConfig(IntPtr controllerHandle, [In] ref VuRenderViewConfig config);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuRenderControllerGetVideoBackgroundViewInfo(IntPtr controllerHandle, out VuVideoBackgroundViewInfo viewInfo);

        /// <summary>
        /// Returns both planes through two out floats in a single call, and the property above
        /// packs them into a Tuple.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuRenderControllerGetProjectionMatrixNearFar(IntPtr controllerHandle, out float nearPlane, out float farPlane);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuRenderControllerSetProjectionMatrixNearFar(IntPtr controllerHandle, float nearPlane, float farPlane);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuRenderControllerSetVideoBackgroundViewportMode(IntPtr controllerHandle, VuVideoBackgroundViewportMode mode);
#endregion // PInvoke
    }
}
