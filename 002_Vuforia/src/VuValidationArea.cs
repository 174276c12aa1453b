/*
 * Builds the marshalable forms of two validation-area configurations, one naming a file path and
 * one pointing at a pixel buffer. It also wraps native results: a representative image info, a
 * label whose name is read at creation, and a native list of labels. Each config class keeps
 * managed fields with defaults. Its nested Internal struct's Create copies those fields into the
 * sequential layout passed to native code, swapping the observer object for its native handle. The
 * label list turns each native element handle into a VuValidationAreaLabel when indexed.
 */
using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Structure based on struct in corresponding C header file VuValidationArea.h
    /// </summary>
    internal class VuValidationAreaFileConfig : ICloneable
    {
        [StructLayout(LayoutKind.Sequential)]
        internal struct Internal
        {
            public IntPtr devicePoseObserver;
            
            /// <summary>
            /// LPStr marshals the managed string as a null-terminated ANSI string, so the field
            /// order and these attributes must match the native struct.
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            public string path;
            [MarshalAs(UnmanagedType.LPStr)]
            public string label;
            [MarshalAs(UnmanagedType.LPStr)]
            public string validationAreaName;

            public VuBool activate;
            public VuMatrix44F poseOffset;

            /// <summary>
            /// The explicit cast accepts null, which becomes IntPtr.Zero, but throws
            /// InvalidCastException for an observer that is not a VuDevicePoseObserver.
            /// </summary>
            public static Internal Create(VuValidationAreaFileConfig config)
            {
                var vuConfig = new Internal();
                var devicePoseObserver = (VuDevicePoseObserver)config.devicePoseObserver;
                vuConfig.devicePoseObserver = devicePoseObserver != null ? devicePoseObserver.NativeHandle : IntPtr.Zero;
                vuConfig.path = config.path;
                vuConfig.label = config.label;
                vuConfig.validationAreaName = config.validationAreaName;
                vuConfig.activate = config.activate;
                vuConfig.poseOffset = config.poseOffset;
                return vuConfig;
            }
        }
        
        public IVuObserver devicePoseObserver;
        
        public string path = "";
        public string label = "";
        public string validationAreaName = "";

        /// <summary>
        /// Activation defaults to on and the pose offset to the identity matrix. The observer
        /// starts null, which Create turns into IntPtr.Zero.
        /// </summary>
        public VuBool activate = VuBool.TRUE;
        public VuMatrix44F poseOffset = VuMatrix44F.Identity;

        /// <summary>
        /// Shallow copy: the observer reference is shared. The strings are immutable and the matrix
        /// is a value type, so assigning fields on either config does not affect the other.
        /// </summary>
        public object Clone()
        {
            return new VuValidationAreaFileConfig()
            {
                devicePoseObserver = devicePoseObserver,
                path = path,
                label = label,
                validationAreaName = validationAreaName,
                activate = activate,
                poseOffset = poseOffset
            };
        }
    }

    internal class VuValidationAreaBufferConfig : ICloneable
    {
        [StructLayout(LayoutKind.Sequential)]
        internal struct Internal
        {
            public IntPtr devicePoseObserver;
            
            public IntPtr pixelBuffer;
            public VuVector2I bufferSize;
            
            [MarshalAs(UnmanagedType.LPStr)]
            public string label;
            [MarshalAs(UnmanagedType.LPStr)]
            public string validationAreaName;

            public VuBool activate;
            public VuMatrix44F poseOffset;

            /// <summary>
            /// Mirrors the file config's Create and also copies the buffer pointer and size. Only
            /// the pointer is copied, not the pixels it refers to, and the observer cast throws the
            /// same way for a non-VuDevicePoseObserver.
            /// </summary>
            public static Internal Create(VuValidationAreaBufferConfig config)
            {
                var vuConfig = new Internal();
                var devicePoseObserver = (VuDevicePoseObserver)config.devicePoseObserver;
                vuConfig.devicePoseObserver = devicePoseObserver != null ? devicePoseObserver.NativeHandle : IntPtr.Zero;
                vuConfig.pixelBuffer = config.pixelBuffer;
                vuConfig.bufferSize = config.bufferSize;
                vuConfig.label = config.label;
                vuConfig.validationAreaName = config.validationAreaName;
                vuConfig.activate = config.activate;
                vuConfig.poseOffset = config.poseOffset;
                return vuConfig;
            }
        }
        
        public IVuObserver devicePoseObserver;
        
        /// <summary>
        /// The default zero pointer and zero size describe no buffer.
        /// </summary>
        public IntPtr pixelBuffer = IntPtr.Zero;
        public VuVector2I bufferSize = VuVector2I.Zero;
        public string label = "";
        public string validationAreaName = "";

        public VuBool activate = VuBool.TRUE;
        public VuMatrix44F poseOffset = VuMatrix44F.Identity;

        /// <summary>
        /// The clone copies the pixelBuffer pointer, so both configs refer to the same pixel
        /// memory.
        /// </summary>
        public object Clone()
        {
            return new VuValidationAreaBufferConfig()
            {
                devicePoseObserver = devicePoseObserver,
                
                pixelBuffer = pixelBuffer,
                bufferSize = bufferSize,
                label = label,
                validationAreaName = validationAreaName,
                
                activate = activate,
                poseOffset = poseOffset
            };
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct VuRepresentativeImageInfo
    {
        [StructLayout(LayoutKind.Sequential)]
        internal struct Internal
        {
            public IntPtr image;
            public Int64 timestamp;
            
            public IntPtr labelName;
          
            public VuRectangle validationAreaBounds;
            public VuRotation imageRotation;
        }
        
        public IVuImage Image;
        public Int64 Timestamp;
        public string LabelName;
        public VuRectangle ValidationAreaBounds;
        public VuRotation ImageRotation;

        /// <summary>
        /// Converts the native struct into managed fields. The image handle is wrapped in VuImage
        /// objects, and the label name is copied with PtrToStringAnsi, which returns null when the
        /// pointer is zero.
        /// </summary>
        internal VuRepresentativeImageInfo(Internal native)
        {
            Image = new VuImage(new VuImage(native.image, false));
            Timestamp = native.timestamp;
            LabelName = Marshal.PtrToStringAnsi(native.labelName);
            ValidationAreaBounds = native.validationAreaBounds;
            ImageRotation = native.imageRotation;
        }
    }

    /// <summary>
    /// Class based on corresponding C++ class VuValidationAreaLabel.h
    /// </summary>
    internal class VuValidationAreaLabel : IVuValidationAreaLabel
    {
        #region PRIVATE_PROPERTIES

        /// <summary>
        /// Gets the label name
        /// </summary>
        public string Name { get; private set; }

        #endregion

        #region NATIVE_FUNCTIONS

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuValidationAreaLabelGetName(IntPtr labelHandle, out IntPtr name);

        #endregion

        #region PUBLIC_METHODS

        /// <summary>
        /// Reads the name eagerly through the native getter and does not keep the handle, so later
        /// native-side changes are not seen. A failed read throws here.
        /// </summary>
        internal static VuValidationAreaLabel Create(IntPtr nativeHandle)
        {
            return new VuValidationAreaLabel(nativeHandle);
        }

        #endregion

        #region PRIVATE_METHODS

        private VuValidationAreaLabel(IntPtr nativeHandle)
        {
            Name = ValueAccessUtils.GetStringValue(nativeHandle, vuValidationAreaLabelGetName);
        }

        #endregion
    }
    
    /// <summary>
    /// Uses the creating base constructor, so each instance owns a new native list that Dispose or
    /// the finalizer destroys.
    /// </summary>
    internal class VuValidationAreaLabelList : VuGenericTypedList<VuValidationAreaLabel, IntPtr>
    {
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuValidationAreaLabelListCreate(
            out IntPtr listHandle);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuValidationAreaLabelListGetSize(
            IntPtr listHandle,
            out int size);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuValidationAreaLabelListGetElement(
            IntPtr listHandle,
            int element,
            out IntPtr labelHandle);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuValidationAreaLabelListDestroy(
            IntPtr listHandle);

        public VuValidationAreaLabelList()
            : base(
                vuValidationAreaLabelListCreate,
                vuValidationAreaLabelListGetSize,
                vuValidationAreaLabelListGetElement,
                vuValidationAreaLabelListDestroy)
        {
        }
        
        /// <summary>
        /// Called on every indexer access, so each access builds a new label object and calls the
        /// native name getter again.
        /// </summary>
        protected override VuValidationAreaLabel GetElement(IntPtr nativeElement)
        {
            return VuValidationAreaLabel.Create(nativeElement);
        }
    }
}
