/*
 * Creates a native VuMark observer from a database path and template name, and exposes the
 * template's properties and tracking settings. Create copies the config into Internal, whose
 * strings are marshalled as ANSI only for the duration of the call, and wraps the returned handle
 * when the engine reports SUCCESS. Every property reads the native observer again through
 * ValueAccessUtils, and every setter forwards one value and returns whether the engine accepted
 * it. A setter's effect therefore shows up in the next read of the matching property, and the
 * managed object keeps only the handle held by its base class.
 */
using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
#region structures
    /// <summary>
    /// VuMark template from a device database.
    /// </summary>
    internal class VuVuMarkConfig
    {
        /// <summary>
        /// Path and name default to empty strings rather than null, so the marshaller always has a
        /// string to convert.
        /// </summary>
        public string databasePath = "";
        public string templateName = "";
        /// <summary>
        /// Defaults to TRUE, and the value is passed to the engine unchanged.
        /// </summary>
        public VuBool activate = VuBool.TRUE;

        /// <summary>
        /// Layout passed as const VuVuMarkConfig* to vuEngineCreateVuMarkObserver.
        /// The strings are ANSI copies valid only during the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct Internal
        {
            /// <summary>
            /// Copied into a temporary null-terminated ANSI buffer when the struct is marshalled.
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            public string databasePath;
            [MarshalAs(UnmanagedType.LPStr)]
            public string templateName;
            /// <summary>
            /// Field order must match the native struct that the engine reads through the pointer.
            /// </summary>
            public VuBool activate;

            /// <summary>
            /// Copies references only; the strings are converted when the struct is marshalled for
            /// the native call.
            /// </summary>
            public static Internal Create(VuVuMarkConfig config)
            {
                return new Internal
                {
                    databasePath = config.databasePath,
                    templateName = config.templateName,
                    activate = config.activate
                };
            }
        }
    }
#endregion // structures

    /// <summary>
    /// Observer of a VuMark template; one observer reports every instance of the template.
    /// </summary>
    internal class VuVuMarkObserver : VuObserver, IVuMarkObserver
    {
#region public_methods
        /// <summary>
        /// Each access queries the native observer again.
        /// </summary>
        public string TemplateUniqueID => ValueAccessUtils.GetStringValue(mNativeHandle, vuVuMarkObserverGetTargetUniqueId);

        /// <summary>
        /// The name is fetched as a native string pointer on every access and converted into a new
        /// managed string.
        /// </summary>
        public string TemplateName => ValueAccessUtils.GetStringValue(mNativeHandle, vuVuMarkObserverGetTemplateName);

        /// <summary>
        /// Size, bounding box and origin come back as copies, so changing them never touches the
        /// observer.
        /// </summary>
        public VuVector2F TemplateSize => ValueAccessUtils.GetStructValue<VuVector2F>(mNativeHandle, vuVuMarkObserverGetTemplateSize);

        public VuAABB BoundingBox => ValueAccessUtils.GetStructValue<VuAABB>(mNativeHandle, vuVuMarkObserverGetTemplateAABB);

        public string UserData => ValueAccessUtils.GetStringValue(mNativeHandle, vuVuMarkObserverGetUserData);

        public VuVector2F Origin => ValueAccessUtils.GetStructValue<VuVector2F>(mNativeHandle, vuVuMarkObserverGetOrigin);

        /// <summary>
        /// The engine's VuBool is turned into a bool before it is returned.
        /// </summary>
        public bool TrackingFromRuntimeAppearance => ValueAccessUtils.GetBoolValue(mNativeHandle, vuVuMarkObserverGetTrackingFromRuntimeAppearance);

        public VuTrackingOptimization TrackingOptimization => ValueAccessUtils.GetEnumValue<VuTrackingOptimization>(mNativeHandle, vuVuMarkObserverGetTrackingOptimization);

        public VuMotionHint MotionHint => ValueAccessUtils.GetEnumValue<VuMotionHint>(mNativeHandle, vuVuMarkObserverGetMotionHint);

        /// <summary>
        /// The scale is passed on unchanged, with no range check on the managed side.
        /// </summary>
        public bool SetTemplateScale(float scale)
        {
            return ConversionUtils.ToBool(vuVuMarkObserverSetTemplateScale(mNativeHandle, scale));
        }

        public bool SetTrackingFromRuntimeAppearance(bool enable)
        {
            // The bool is converted to VuBool before the call into native code.
            return ConversionUtils.ToBool(vuVuMarkObserverSetTrackingFromRuntimeAppearance(mNativeHandle, ConversionUtils.ToVuBool(enable)));
        }

        public bool SetTrackingOptimization(VuTrackingOptimization optimization)
        {
            return ConversionUtils.ToBool(vuVuMarkObserverSetTrackingOptimization(mNativeHandle, optimization));
        }

        public bool SetMotionHint(VuMotionHint motionHint)
        {
            return ConversionUtils.ToBool(vuVuMarkObserverSetMotionHint(mNativeHandle, motionHint));
        }

        internal static VuVuMarkObserver Create(VuEngine engine, VuVuMarkConfig config, out VuVuMarkCreationError error)
        {
            // The flattened config is held in a local so it can be passed by ref to the native
            // call.
            var nativeConfig = VuVuMarkConfig.Internal.Create(config);
            if (vuEngineCreateVuMarkObserver(engine.NativeHandle, out var nativeHandle, ref nativeConfig, out error) == VuResult.SUCCESS)
            {
                // On success the error is forced to NONE; on failure it keeps the native code
                // and null is returned.
                error = VuVuMarkCreationError.NONE;
                return new VuVuMarkObserver(engine, nativeHandle);
            }

            return null;
        }
#endregion // public_methods

        /// <summary>
        /// Private, so instances come only from Create, which supplies a handle from a successful
        /// native call.
        /// </summary>
        private VuVuMarkObserver(VuEngine engine, IntPtr nativeHandle) : base(engine, nativeHandle)
        {
        }

#region PInvoke
        /// <summary>
        /// The config crosses as a pointer to Internal, and the marshaller creates and frees the
        /// ANSI strings around this call.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineCreateVuMarkObserver(IntPtr engineHandle, out IntPtr observerHandle, [In] ref VuVuMarkConfig.Internal config, out VuVuMarkCreationError errorCode);

        /// <summary>
        /// String getters hand back a native char pointer that GetStringValue converts.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuVuMarkObserverGetTargetUniqueId(IntPtr observerHandle, out IntPtr value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuVuMarkObserverGetTemplateName(IntPtr observerHandle, out IntPtr value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuVuMarkObserverGetTemplateSize(IntPtr observerHandle, out VuVector2F value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuVuMarkObserverGetTemplateAABB(IntPtr observerHandle, out VuAABB value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuVuMarkObserverGetUserData(IntPtr observerHandle, out IntPtr value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuVuMarkObserverGetOrigin(IntPtr observerHandle, out VuVector2F value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuVuMarkObserverGetTrackingFromRuntimeAppearance(IntPtr observerHandle, out VuBool value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuVuMarkObserverGetTrackingOptimization(IntPtr observerHandle, out VuTrackingOptimization value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuVuMarkObserverGetMotionHint(IntPtr observerHandle, out VuMotionHint value);

        /// <summary>
        /// Setters take plain values and get back only the engine's VuResult.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuVuMarkObserverSetTemplateScale(IntPtr observerHandle, float scale);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuVuMarkObserverSetTrackingFromRuntimeAppearance(IntPtr observerHandle, VuBool enable);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuVuMarkObserverSetTrackingOptimization(IntPtr observerHandle, VuTrackingOptimization optimization);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuVuMarkObserverSetMotionHint(IntPtr observerHandle, VuMotionHint motionHint);
#endregion // PInvoke
    }
}
