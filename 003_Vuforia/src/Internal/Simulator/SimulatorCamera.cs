/*
 * Acts as an external camera that feeds the Vuforia driver a fixed 320 by 240 NV21 frame at 30
 * frames per second, together with the VuforiaBehaviour's pose. The constructor fills an unmanaged
 * pixel buffer once and subscribes to engine events. OnVuforiaStarted describes that buffer in a
 * CameraImage, and before each state update Update posts the image and a device pose to the
 * driver. Dispose frees the buffer and unsubscribes, and the finalizer calls it as a fallback.
 */
using System;
using System.Runtime.InteropServices;
using Vuforia.Internal.ExternalCamera;
using Vuforia.Internal.VuforiaDriver;
using UnityEngine;

namespace Vuforia.Internal.Simulator
{
    internal class SimulatorCamera : IExternalCamera
    {
        const int FRAME_WIDTH = 320;
        const int FRAME_HEIGHT = 240;

        // mocking an external camera
        const int FPS = 30;

        const DriverPixelFormat DRIVER_PIXEL_FORMAT = DriverPixelFormat.NV21;

        private readonly Core.IEngine mEngine;

        /// <summary>
        /// Only the camera pose capability is advertised, anchors are marked unsupported and the
        /// image is not rotated.
        /// </summary>
        private readonly UnityDriverConfig mDriverConfig = new UnityDriverConfig
        {
            capabilities = Capability.CAMERA_POSE,
            cameraMode = new DriverCameraMode(FRAME_WIDTH, FRAME_HEIGHT, FPS, DRIVER_PIXEL_FORMAT),
            isAnchorSupported = 0,
            cameraRotationInDegrees = 0u
        };

        private CameraImage mCameraImage;
        /// <summary>
        /// Allocated in FillPixelBuffer and freed in Dispose. The same memory is posted with every
        /// frame, so it must outlive all Update calls.
        /// </summary>
        private IntPtr mPixelBuffer = IntPtr.Zero;

        private bool mDisposed;


        public SimulatorCamera(Core.IEngine engine)
        {
            mEngine = engine;
            mEngine.OnVuforiaStarted += OnVuforiaStarted;
            mEngine.OnBeforeStateUpdated += Update;
            // The buffer must exist before OnVuforiaStarted stores its pointer in mCameraImage.
            FillPixelBuffer();
        }

        /// <inheritdoc />
        public bool Init(Func<bool> initOnCameraReady)
        {
            UnityDriver.Instance.ConfigureDriver(mDriverConfig, null);
            // The driver configuration is applied before the callback runs, and the callback's
            // result becomes Init's result.
            return initOnCameraReady();
        }

        ~SimulatorCamera()
        {
            Dispose();
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // The flag makes a second call, for example from the finalizer, return without freeing
            // the buffer or unsubscribing again.
            if (mDisposed)
            {
                return;
            }
            Marshal.FreeHGlobal(mPixelBuffer);
            mEngine.OnBeforeStateUpdated -= Update;
            mEngine.OnVuforiaStarted -= OnVuforiaStarted;
            mDisposed = true;
            GC.SuppressFinalize(this);
        }

        void OnVuforiaStarted()
        {
            mCameraImage.Buffer = mPixelBuffer;
            mCameraImage.Width = FRAME_WIDTH;
            mCameraImage.Height = FRAME_HEIGHT;
            mCameraImage.Format = DRIVER_PIXEL_FORMAT;
            mCameraImage.Intrinsics.DistortionCoefficients = new float[8];
            // The size is width times height times the bytes per pixel of the converted format,
            // which matches the allocation in FillPixelBuffer.
            mCameraImage.BufferSize = mCameraImage.Width * mCameraImage.Height * DRIVER_PIXEL_FORMAT.ToVuImagePixelFormat().GetBytesPerPixel();
        }

        void Update()
        {
            var pPose = IntPtr.Zero;
            var pCameraImage = IntPtr.Zero;
            try
            {
                // Both structures are copied into newly allocated unmanaged memory, so
                // StructureToPtr is told there is no old content to release.
                pPose = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(DevicePose)));
                Marshal.StructureToPtr(
                    new DevicePose(VuforiaBehaviour.Instance.transform, (ulong)(Time.unscaledTime * 1e9), Matrix4x4.identity), pPose,
                    false);
                // Time.unscaledTime in seconds is turned into nanoseconds, so 2.5 s gives
                // 2,500,000,000. The pose timestamp is computed the same way.
                mCameraImage.Timestamp = (long)(Time.unscaledTime * 1e9);
                pCameraImage = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(CameraImage)));
                Marshal.StructureToPtr(mCameraImage, pCameraImage, false);
                UnityDriver.Instance.PostCameraFrameAndPose(pCameraImage, pPose);
            }
            finally
            {
                // FreeHGlobal ignores IntPtr.Zero, so a failure before either allocation still
                // leaves both frees valid.
                Marshal.FreeHGlobal(pPose);
                Marshal.FreeHGlobal(pCameraImage);
            }
        }

        void FillPixelBuffer()
        {
            var format = DRIVER_PIXEL_FORMAT.ToVuImagePixelFormat();
            // The bytes of a newly created texture supply the frame, so every posted image has
            // whatever content that texture starts with.
            var unityFrameData = new Texture2D(FRAME_WIDTH, FRAME_HEIGHT, format.ToTextureFormat(), false);
            var size = FRAME_WIDTH * FRAME_HEIGHT * format.GetBytesPerPixel();
            try
            {
                mPixelBuffer = Marshal.AllocHGlobal(size);
                Marshal.Copy(unityFrameData.GetRawTextureData(), 0, mPixelBuffer, size);
            }
            catch (Exception)
            {
                // If the copy fails after the allocation, the buffer is freed before the exception
                // is rethrown.
                if (mPixelBuffer != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(mPixelBuffer);
                }
                throw;
            }
            finally
            {
                // The temporary texture is destroyed whether or not the copy succeeded.
                UnityEngine.Object.Destroy(unityFrameData);
            }
        }
    }
}
