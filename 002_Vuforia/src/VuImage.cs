using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Describes an image buffer. The stride and the buffer sizes can exceed the visible width and
    /// height because of padding.
    /// </summary>
    struct VuImageInfo
    {
        public int width;
        public int height;
        public int stride;
        public int bufferWidth;
        public int bufferHeight;
        public int bufferSize;
        public VuImagePixelFormat format;
        public IntPtr buffer;
    }

    /// <summary>
    /// Colour formats run from 1 to 10. The depth formats sit apart, at 257 and 513.
    /// </summary>
    enum VuImagePixelFormat
    {
        UNKNOWN = 1,

        RGB565,

        RGB888,

        GRAYSCALE,

        RGBA8888,

        NV21,

        NV12,

        YV12,

        YUV420P,

        YUYV,

        DEPTH_METER_FLOAT32 = 257,

        DEPTH_CONFIDENCE_LMH_UINT8 = 513
    }

    /// <summary>
    /// Wraps a native image. A native image that is not owned belongs to its frame, observation or
    /// guide view and is only read here. A copy holds its own pixel memory, freed on Dispose.
    /// </summary>
    internal class VuImage : IVuImage
    {
        #region Fields

        private IntPtr mNativeHandle;

        // Whether Dispose destroys the native image
        private readonly bool mOwned;

        // Pixel memory of a copy; zero for an image wrapping a native one
        private IntPtr mCopiedBuffer;

        private VuImageInfo mImageInfo;

        #endregion

        #region Properties

        public VuImageInfo ImageInfo => mImageInfo;

        public int Width => mImageInfo.width;

        public int Height => mImageInfo.height;

        public VuImagePixelFormat PixelFormat => mImageInfo.format;

        #endregion

        #region Constructors

        /// <summary>
        /// Reads the image info once; a native image does not change while it is valid.
        /// </summary>
        internal VuImage(IntPtr nativeHandle, bool owned)
        {
            mNativeHandle = nativeHandle;
            mOwned = owned;
            mImageInfo = ValueAccessUtils.GetStructValue<VuImageInfo>(nativeHandle, vuImageGetImageInfo);
        }

        /// <summary>
        /// Copies the pixels of another image, so the copy stays valid after the source's owner
        /// releases it.
        /// </summary>
        internal VuImage(VuImage other)
        {
            mImageInfo = other.mImageInfo;
            mCopiedBuffer = Marshal.AllocHGlobal(mImageInfo.bufferSize);
            var pixels = new byte[mImageInfo.bufferSize];
            Marshal.Copy(other.mImageInfo.buffer, pixels, 0, pixels.Length);
            Marshal.Copy(pixels, 0, mCopiedBuffer, pixels.Length);
            mImageInfo.buffer = mCopiedBuffer;
        }

        #endregion

        #region Dispose

        public void Dispose()
        {
            if (mOwned && mNativeHandle != IntPtr.Zero)
                vuImageDestroy(mNativeHandle);
            mNativeHandle = IntPtr.Zero;

            if (mCopiedBuffer != IntPtr.Zero)
                Marshal.FreeHGlobal(mCopiedBuffer);
            mCopiedBuffer = IntPtr.Zero;
        }

        #endregion

        #region Native functions

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuImageGetImageInfo(IntPtr imageHandle, out VuImageInfo imageInfo);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuImageDestroy(IntPtr imageHandle);

        #endregion
    }
}
