/*
 * Turns each image event of the facade into one NV21 frame and posts it to UnityDriver together
 * with the latest pose. Start stores the pose provider and subscribes OnImage, so it has to come
 * before any image; Stop unsubscribes and frees the frame buffer. Each frame is packed into the
 * managed array mFrame and then copied into the unmanaged mFrameBuffer. Both are reused while the
 * image size stays the same. The CameraImage and the pose are marshalled into short-lived blocks
 * that are freed right after posting.
 */
using System;
using System.Runtime.InteropServices;
using Vuforia.ARFoundation;
using Vuforia.Internal.VuforiaDriver;

namespace Vuforia.Internal.ARFoundation
{
    /// <summary>
    /// Posts each camera image of the AR Foundation session to the Unity driver as one NV21 frame,
    /// together with the latest device pose.
    /// </summary>
    internal class ARFoundationImageProvider
    {
        readonly IARFoundationFacade mFacade;

        ARFoundationPoseProvider mPoseProvider;
        /// <summary>
        /// Staging array for PackNV21; its length always equals the size of mFrameBuffer, and
        /// OnImage compares that length against each new image.
        /// </summary>
        byte[] mFrame = new byte[0];
        /// <summary>
        /// Unmanaged copy of mFrame that the driver reads; FreeHGlobal does nothing on IntPtr.Zero,
        /// so freeing it before the first allocation is harmless.
        /// </summary>
        IntPtr mFrameBuffer = IntPtr.Zero;

        public ARFoundationImageProvider(IARFoundationFacade facade)
        {
            mFacade = facade;
        }

        internal void Start(ARFoundationPoseProvider poseProvider)
        {
            // Set before subscribing because OnImage reads the pose provider on every image.
            mPoseProvider = poseProvider;
            mFacade.ARFoundationImageEvent += OnImage;
        }

        internal void Stop()
        {
            mFacade.ARFoundationImageEvent -= OnImage;
            Marshal.FreeHGlobal(mFrameBuffer);
            mFrameBuffer = IntPtr.Zero;
            // The empty array makes the next image after a restart allocate a new buffer, since
            // the old one has just been freed.
            mFrame = new byte[0];
        }

        /// <summary>
        /// A frame is only posted once there is a pose to go with it.
        /// </summary>
        void OnImage(ARFoundationImage image)
        {
            // Without a pose the image is dropped before any buffer work.
            if (!mPoseProvider.TryGetLatestPose(out var pose))
            {
                return;
            }

            var width = image.Dimensions.x;
            var height = image.Dimensions.y;
            // Full-size Y plus quarter-size V and U at one byte each: 640x480 gives 307200 +
            // 153600 = 460800 bytes.
            var size = width * height * 3 / 2;
            if (mFrame.Length != size)
            {
                Marshal.FreeHGlobal(mFrameBuffer);
                mFrameBuffer = Marshal.AllocHGlobal(size);
                mFrame = new byte[size];
            }

            PackNV21(image, width, height);
            Marshal.Copy(mFrame, 0, mFrameBuffer, size);

            // Focal length and principal point come from the image; the eight distortion
            // coefficients stay zero.
            var cameraImage = new CameraImage
            {
                Buffer = mFrameBuffer,
                Width = width,
                Height = height,
                Format = DriverPixelFormat.NV21,
                BufferSize = size,
                Timestamp = image.Timestamp,
                Intrinsics = new CameraImage.CameraIntrinsics
                {
                    FocalLengthX = image.FocalLength.x,
                    FocalLengthY = image.FocalLength.y,
                    PrincipalPointX = image.PrincipalPoint.x,
                    PrincipalPointY = image.PrincipalPoint.y,
                    DistortionCoefficients = new float[8]
                }
            };

            // Both start at IntPtr.Zero so the finally block frees only what was allocated, even
            // when an allocation throws.
            var pCameraImage = IntPtr.Zero;
            var pPose = IntPtr.Zero;
            try
            {
                pCameraImage = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(CameraImage)));
                Marshal.StructureToPtr(cameraImage, pCameraImage, false);
                pPose = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(DevicePose)));
                Marshal.StructureToPtr(pose, pPose, false);
                // Both blocks are freed as soon as this call returns, so they are valid only
                // during it.
                UnityDriver.Instance.PostCameraFrameAndPose(pCameraImage, pPose);
            }
            finally
            {
                Marshal.FreeHGlobal(pCameraImage);
                Marshal.FreeHGlobal(pPose);
            }
        }

        /// <summary>
        /// The Y plane row by row without its padding, then the chroma planes interleaved V before
        /// U, one pair for each 2x2 block of pixels.
        /// </summary>
        void PackNV21(ARFoundationImage image, int width, int height)
        {
            // offset walks mFrame; after the Y plane it stands at width * height, where the chroma
            // pairs begin.
            var offset = 0;
            for (var row = 0; row < height; row++)
            {
                for (var column = 0; column < width; column++)
                {
                    // Only the first width bytes of each row are taken: with width 640 and stride
                    // 704, row 1 starts at index 704.
                    mFrame[offset++] = image.YBuffer[row * image.YRowStride + column];
                }
            }

            // Half size in both directions: 640x480 gives 240 rows of 320 V/U pairs, 153600 bytes,
            // which fill mFrame exactly.
            for (var row = 0; row < height / 2; row++)
            {
                for (var column = 0; column < width / 2; column++)
                {
                    // V and U share one index, so both are read with the same strides; a pixel
                    // stride of 2 puts column 3 at row * stride + 6.
                    var index = row * image.UVRowStride + column * image.UVPixelStride;
                    mFrame[offset++] = image.VBuffer[index];
                    mFrame[offset++] = image.UBuffer[index];
                }
            }
        }
    }
}
