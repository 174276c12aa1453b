using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Vuforia
{
    /// <summary>
    /// Wraps the camera frame of a state. The frame is owned by the state; this wrapper only owns
    /// the native image list it fills.
    /// </summary>
    internal class VuCameraFrame : IVuCameraFrame, IDisposable
    {
        #region Fields

        private IntPtr mNativeHandle;

        // Native list holding the frame's images, created on first access of Images
        private VuImageList mImageList;

        private List<IVuImage> mImages;

        #endregion

        #region Properties

        /// <summary>
        /// Native camera frame handle
        /// </summary>
        public IntPtr NativeHandle => mNativeHandle;

        /// <summary>
        /// Read once per frame. The images do not own their buffers, which the state releases.
        /// </summary>
        public IList<IVuImage> Images
        {
            get
            {
                if (mImages == null)
                {
                    mImageList = new VuImageList();
                    if (vuCameraFrameGetImages(mNativeHandle, mImageList.NativeHandle) == VuResult.FAILED)
                        throw new Exception("Failed to retrieve images from camera frame");

                    mImages = new List<IVuImage>();
                    int size = mImageList.Size;
                    for (int i = 0; i < size; ++i)
                    {
                        mImages.Add(new VuImage(mImageList[i], false));
                    }
                }

                return mImages;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// The frame belongs to the given state and is valid until that state is released.
        /// </summary>
        internal VuCameraFrame(VuState state, IntPtr nativeHandle)
        {
            mNativeHandle = nativeHandle;
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Called by the state before it is released; destroys only the image list.
        /// </summary>
        public void Dispose()
        {
            mImageList?.Dispose();
            mImageList = null;
            mImages = null;
            mNativeHandle = IntPtr.Zero;
        }

        #endregion

        #region Native functions

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuCameraFrameGetImages(IntPtr cameraFrameHandle, IntPtr imageListHandle);

        #endregion
    }

    /// <summary>
    /// List of image handles filled by the native engine; the images belong to their frame.
    /// </summary>
    internal class VuImageList : VuGenericList<IntPtr>
    {
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuImageListCreate(out IntPtr listHandle);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuImageListGetSize(IntPtr listHandle, out int size);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuImageListGetElement(IntPtr listHandle, int element, out IntPtr imageHandle);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        private static extern VuResult vuImageListDestroy(IntPtr listHandle);

        internal VuImageList() : base(vuImageListCreate, vuImageListGetSize, vuImageListGetElement, vuImageListDestroy)
        {
        }
    }
}
