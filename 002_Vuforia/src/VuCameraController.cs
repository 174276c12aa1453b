/*
 * Wraps the engine's camera controller. Create fetches its native handle from the engine and
 * throws if that fails; every method then forwards to a native call with that handle. Setters and
 * typed field accessors turn the native result into a bool, so a false return is the only sign of
 * failure, while list readers throw on failure. Each list reader creates a native list, lets the
 * controller fill it, copies the elements into a managed List and disposes the native list before
 * returning. The three list classes at the end adapt the generic list wrappers by giving their
 * constructors the native create, size, element and destroy functions.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Camera settings of the engine. Lists are copied out of native lists that live only for the
    /// call that reads them.
    /// </summary>
    internal class VuCameraController : VuController, IVuCameraController
    {
#region public_methods
        /// <summary>
        /// A failed read gives null instead of throwing, unlike the list readers below; in that
        /// case the out struct is discarded.
        /// </summary>
        public VuCameraVideoMode? GetActiveVideoMode()
        {
            if (vuCameraControllerGetActiveVideoMode(mNativeHandle, out var videoMode) == VuResult.SUCCESS)
                return videoMode;

            return null;
        }

        /// <summary>
        /// The returned IEnumerable is an already filled List, so enumerating it later never
        /// touches the native list, which is gone once the using block ends.
        /// </summary>
        public IEnumerable<VuCameraVideoMode> GetVideoModes()
        {
            using (var list = new VuCameraVideoModeList())
            {
                if (vuCameraControllerGetVideoModes(mNativeHandle, list.NativeHandle) == VuResult.FAILED)
                    throw new Exception("Failed to retrieve camera video modes");

                var videoModes = new List<VuCameraVideoMode>();
                // The count is taken once and elements are fetched in index order; for example,
                // size 2 reads list[0] and then list[1].
                int size = list.Size;
                for (int i = 0; i < size; ++i)
                {
                    videoModes.Add(list[i]);
                }

                return videoModes;
            }
        }

        /// <summary>
        /// Only a preset is passed, not a concrete video mode; the native side picks the mode, and
        /// GetActiveVideoMode shows the outcome.
        /// </summary>
        public bool SetActiveVideoMode(VuCameraVideoModePreset preset)
        {
            return ConversionUtils.ToBool(vuCameraControllerSetActiveVideoMode(mNativeHandle, preset));
        }

        /// <summary>
        /// Returns false when the native call fails; the focus mode is not read back.
        /// </summary>
        public bool SetFocusMode(VuCameraFocusMode focusMode)
        {
            return ConversionUtils.ToBool(vuCameraControllerSetFocusMode(mNativeHandle, focusMode));
        }

        /// <summary>
        /// The center is in normalized image coordinates.
        /// </summary>
        public bool SetFocusRegion(VuCameraRegionOfInterest regionOfInterest)
        {
            // The parameter is a local copy of the struct, so nothing the native side does through
            // the reference reaches the caller's value.
            return ConversionUtils.ToBool(vuCameraControllerSetFocusRegion(mNativeHandle, ref regionOfInterest));
        }

        public bool SetFlashTorchMode(bool on)
        {
            // The managed bool is converted to VuBool before it crosses to native code.
            return ConversionUtils.ToBool(vuCameraControllerSetFlashTorchMode(mNativeHandle, ConversionUtils.ToVuBool(on)));
        }

        /// <summary>
        /// Formats are read again on every access from a fresh native list, and a failed read
        /// throws.
        /// </summary>
        public IList<VuImagePixelFormat> RegisteredImageFormats
        {
            get
            {
                using (var list = new VuImagePixelFormatList())
                {
                    if (vuCameraControllerGetRegisteredImageFormats(mNativeHandle, list.NativeHandle) == VuResult.FAILED)
                        throw new Exception("Failed to retrieve registered image formats");

                    var formats = new List<VuImagePixelFormat>();
                    int size = list.Size;
                    for (int i = 0; i < size; ++i)
                    {
                        formats.Add(list[i]);
                    }

                    return formats;
                }
            }
        }

        /// <summary>
        /// Register and Unregister report only success or failure; RegisteredImageFormats shows the
        /// formats currently registered.
        /// </summary>
        public bool RegisterImageFormat(VuImagePixelFormat format)
        {
            return ConversionUtils.ToBool(vuCameraControllerRegisterImageFormat(mNativeHandle, format));
        }

        public bool UnregisterImageFormat(VuImagePixelFormat format)
        {
            return ConversionUtils.ToBool(vuCameraControllerUnregisterImageFormat(mNativeHandle, format));
        }

        /// <summary>
        /// Fields come back as type and key pairs. A field's value is then read through the typed
        /// GetField methods using its key.
        /// </summary>
        public IEnumerable<VuCameraField> GetCameraFields()
        {
            using (var list = new VuCameraFieldList())
            {
                if (vuCameraControllerGetCameraFields(mNativeHandle, list.NativeHandle) == VuResult.FAILED)
                    throw new Exception("Failed to retrieve camera fields");

                var fields = new List<VuCameraField>();
                int size = list.Size;
                for (int i = 0; i < size; ++i)
                {
                    fields.Add(list[i]);
                }

                return fields;
            }
        }

        /// <summary>
        /// The native string belongs to the controller and is copied here.
        /// </summary>
        public bool GetFieldString(string key, out string value)
        {
            // found is decided before the pointer is used, so stringValue is read only when the
            // native call succeeded.
            var found = ConversionUtils.ToBool(vuCameraControllerGetFieldString(mNativeHandle, key, out IntPtr stringValue));
            // PtrToStringAnsi copies the bytes up to the terminating zero into a managed string;
            // when the key is not found, value is null rather than empty.
            value = found ? Marshal.PtrToStringAnsi(stringValue) : null;
            return found;
        }

        public bool SetFieldString(string key, string value)
        {
            return ConversionUtils.ToBool(vuCameraControllerSetFieldString(mNativeHandle, key, value));
        }

        /// <summary>
        /// The typed getters share one pattern: the native result becomes the bool return and the
        /// native out value passes straight to the caller.
        /// </summary>
        public bool GetFieldInt64(string key, out long value)
        {
            return ConversionUtils.ToBool(vuCameraControllerGetFieldInt64(mNativeHandle, key, out value));
        }

        public bool SetFieldInt64(string key, long value)
        {
            return ConversionUtils.ToBool(vuCameraControllerSetFieldInt64(mNativeHandle, key, value));
        }

        public bool GetFieldFloat(string key, out float value)
        {
            return ConversionUtils.ToBool(vuCameraControllerGetFieldFloat(mNativeHandle, key, out value));
        }

        public bool SetFieldFloat(string key, float value)
        {
            return ConversionUtils.ToBool(vuCameraControllerSetFieldFloat(mNativeHandle, key, value));
        }

        public bool GetFieldBool(string key, out bool value)
        {
            // The value arrives as a VuBool and is converted separately from the result code.
            var found = ConversionUtils.ToBool(vuCameraControllerGetFieldBool(mNativeHandle, key, out VuBool boolValue));
            value = ConversionUtils.ToBool(boolValue);
            return found;
        }

        public bool SetFieldBool(string key, bool value)
        {
            return ConversionUtils.ToBool(vuCameraControllerSetFieldBool(mNativeHandle, key, ConversionUtils.ToVuBool(value)));
        }

        /// <summary>
        /// from and to are written by the native call; the bool reports whether the call succeeded.
        /// </summary>
        public bool GetFieldInt64Range(string key, out long from, out long to)
        {
            return ConversionUtils.ToBool(vuCameraControllerGetFieldInt64Range(mNativeHandle, key, out from, out to));
        }

        /// <summary>
        /// from and to are passed as given; this method does no ordering check.
        /// </summary>
        public bool SetFieldInt64Range(string key, long from, long to)
        {
            return ConversionUtils.ToBool(vuCameraControllerSetFieldInt64Range(mNativeHandle, key, from, to));
        }

        /// <summary>
        /// Unlike the observer Create methods, failure here throws instead of returning null,
        /// because this signature has no error code to report.
        /// </summary>
        internal static VuCameraController Create(VuEngine engine)
        {
            if (vuEngineGetCameraController(engine.NativeHandle, out var nativeHandle) != VuResult.SUCCESS)
                throw new Exception("Failed to retrieve camera controller");

            return new VuCameraController(engine, nativeHandle);
        }
#endregion // public_methods

        /// <summary>
        /// Private, so the only way to get an instance is Create with a handle the engine returned.
        /// </summary>
        private VuCameraController(VuEngine engine, IntPtr nativeHandle) : base(engine, nativeHandle)
        {
        }

#region PInvoke
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuEngineGetCameraController(IntPtr engineHandle, out IntPtr controllerHandle);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCameraControllerGetActiveVideoMode(IntPtr controllerHandle, out VuCameraVideoMode videoMode);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCameraControllerGetVideoModes(IntPtr controllerHandle, IntPtr videoModeListHandle);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCameraControllerSetActiveVideoMode(IntPtr controllerHandle, VuCameraVideoModePreset preset);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCameraControllerSetFocusMode(IntPtr controllerHandle, VuCameraFocusMode focusMode);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCameraControllerSetFocusRegion(IntPtr controllerHandle, [In] ref VuCameraRegionOfInterest regionOfInterest);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCameraControllerSetFlashTorchMode(IntPtr controllerHandle, VuBool on);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCameraControllerGetRegisteredImageFormats(IntPtr controllerHandle, IntPtr formatListHandle);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCameraControllerRegisterImageFormat(IntPtr controllerHandle, VuImagePixelFormat format);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCameraControllerUnregisterImageFormat(IntPtr controllerHandle, VuImagePixelFormat format);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCameraControllerGetCameraFields(IntPtr controllerHandle, IntPtr fieldListHandle);

        /// <summary>
        /// Keys and string values are ANSI copies valid only during the call.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCameraControllerGetFieldString(IntPtr controllerHandle, [In][MarshalAs(UnmanagedType.LPStr)] string key, out IntPtr value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCameraControllerSetFieldString(IntPtr controllerHandle, [In][MarshalAs(UnmanagedType.LPStr)] string key, [In][MarshalAs(UnmanagedType.LPStr)] string value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCameraControllerGetFieldInt64(IntPtr controllerHandle, [In][MarshalAs(UnmanagedType.LPStr)] string key, out long value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCameraControllerSetFieldInt64(IntPtr controllerHandle, [In][MarshalAs(UnmanagedType.LPStr)] string key, long value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCameraControllerGetFieldFloat(IntPtr controllerHandle, [In][MarshalAs(UnmanagedType.LPStr)] string key, out float value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCameraControllerSetFieldFloat(IntPtr controllerHandle, [In][MarshalAs(UnmanagedType.LPStr)] string key, float value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCameraControllerGetFieldBool(IntPtr controllerHandle, [In][MarshalAs(UnmanagedType.LPStr)] string key, out VuBool value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCameraControllerSetFieldBool(IntPtr controllerHandle, [In][MarshalAs(UnmanagedType.LPStr)] string key, VuBool value);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCameraControllerGetFieldInt64Range(IntPtr controllerHandle, [In][MarshalAs(UnmanagedType.LPStr)] string key, out long from, out long to);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCameraControllerSetFieldInt64Range(IntPtr controllerHandle, [In][MarshalAs(UnmanagedType.LPStr)] string key, long from, long to);
#endregion // PInvoke
    }

    /// <summary>
    /// Video modes of the camera; elements are copied structs.
    /// </summary>
    internal class VuCameraVideoModeList : VuGenericList<VuCameraVideoMode>
    {
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCameraVideoModeListCreate(out IntPtr listHandle);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCameraVideoModeListGetSize(IntPtr listHandle, out int size);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCameraVideoModeListGetElement(IntPtr listHandle, int element, out VuCameraVideoMode videoMode);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCameraVideoModeListDestroy(IntPtr listHandle);

        /// <summary>
        /// The base generic list receives the create, size, element and destroy functions; elements
        /// come back directly as VuCameraVideoMode structs with no conversion step.
        /// </summary>
        internal VuCameraVideoModeList() : base(vuCameraVideoModeListCreate, vuCameraVideoModeListGetSize,
            vuCameraVideoModeListGetElement, vuCameraVideoModeListDestroy)
        {
        }
    }

    /// <summary>
    /// Image pixel formats; elements are int32 enum values.
    /// </summary>
    internal class VuImagePixelFormatList : VuGenericList<VuImagePixelFormat>
    {
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuImagePixelFormatListCreate(out IntPtr listHandle);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuImagePixelFormatListGetSize(IntPtr listHandle, out int size);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuImagePixelFormatListGetElement(IntPtr listHandle, int element, out VuImagePixelFormat format);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuImagePixelFormatListDestroy(IntPtr listHandle);

        /// <summary>
        /// Same construction as the video mode list, using the pixel format functions.
        /// </summary>
        internal VuImagePixelFormatList() : base(vuImagePixelFormatListCreate, vuImagePixelFormatListGetSize,
            vuImagePixelFormatListGetElement, vuImagePixelFormatListDestroy)
        {
        }
    }

    /// <summary>
    /// Camera fields; the keys belong to the list and are copied when an element is read.
    /// </summary>
    internal class VuCameraFieldList : VuGenericTypedList<VuCameraField, VuCameraField.Internal>
    {
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCameraFieldListCreate(out IntPtr listHandle);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCameraFieldListGetSize(IntPtr listHandle, out int size);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCameraFieldListGetElement(IntPtr listHandle, int element, out VuCameraField.Internal field);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCameraFieldListDestroy(IntPtr listHandle);

        /// <summary>
        /// Uses the typed base, which reads VuCameraField.Internal from native code and converts
        /// each element through GetElement.
        /// </summary>
        internal VuCameraFieldList() : base(vuCameraFieldListCreate, vuCameraFieldListGetSize,
            vuCameraFieldListGetElement, vuCameraFieldListDestroy)
        {
        }

        /// <summary>
        /// Runs once for each element read, so every managed VuCameraField carries its own key
        /// string and no pointer into the list that GetCameraFields disposes.
        /// </summary>
        protected override VuCameraField GetElement(VuCameraField.Internal nativeElement)
        {
            return new VuCameraField
            {
                type = nativeElement.type,
                key = Marshal.PtrToStringAnsi(nativeElement.key)
            };
        }
    }
}
