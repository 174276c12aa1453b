/*
 * Feeds webcam images to the engine through the Unity driver. Init picks a device, starts it and
 * runs a coroutine on a hidden GameObject that waits up to FIRST_FRAME_TIMEOUT seconds for the
 * first image. OnCameraReady then sizes a pixel buffer from the texture, configures the driver
 * with that camera mode and hooks PostFrame to the engine's OnBeforeStateUpdated. From then on
 * each state update copies a changed image, flipped, into the buffer and posts it. Dispose
 * unhooks, stops the camera, destroys the hidden object and frees the buffer.
 */
using System;
using System.Collections;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;
using Vuforia.Internal.Core;
using Vuforia.Internal.Utility;
using Vuforia.Internal.VuforiaDriver;

namespace Vuforia
{
    /// <summary>
    /// The webcam of the editor's play mode: its images go to the engine through the Unity driver,
    /// one RGBA frame before each state update.
    /// </summary>
    internal class WebCam : IWebCam
    {
        /// <summary>
        /// Only reported to the driver in the camera mode; frames are posted whenever the texture
        /// updates, not on a timer.
        /// </summary>
        const int FPS = 30;

        /// <summary>
        /// Seconds the webcam has to deliver its first image.
        /// </summary>
        const float FIRST_FRAME_TIMEOUT = 10f;

        readonly IEngine mEngine;
        readonly string mDeviceNameSetInEditor;
        /// <summary>
        /// Called with the device name and a profile to make the texture adaptor.
        /// </summary>
        readonly WebCamTexAdaptorProvider mWebCamTexAdaptorProvider;

        IWebCamTexAdaptor mWebCamTexAdaptor;
        VuforiaCoroutineUtility mCoroutineRunner;
        /// <summary>
        /// Holds mWidth * mHeight * 4 bytes once OnCameraReady has run; IntPtr.Zero before that and
        /// after Dispose.
        /// </summary>
        IntPtr mPixelBuffer = IntPtr.Zero;
        /// <summary>
        /// Taken from the first image; PostFrame also uses them to reject images of another size.
        /// </summary>
        int mWidth;
        int mHeight;

        /// <summary>
        /// The pixels are read from the webcam texture itself, so no image is rendered on the
        /// render texture layer.
        /// </summary>
        public WebCam(IEngine engine, int renderTextureLayer, string deviceNameSetInEditor,
            WebCamTexAdaptorProvider webCamTexAdaptorProvider)
        {
            mEngine = engine;
            mDeviceNameSetInEditor = deviceNameSetInEditor;
            mWebCamTexAdaptorProvider = webCamTexAdaptorProvider;
        }

        /// <summary>
        /// False before Init and after Dispose, when there is no adaptor.
        /// </summary>
        public bool IsPlaying => mWebCamTexAdaptor != null && mWebCamTexAdaptor.IsPlaying;

        /// <summary>
        /// Opens the webcam set in the editor, or else the first one, and calls initOnCameraReady
        /// once it delivers images. False when there is no webcam.
        /// </summary>
        public bool Init(Func<bool> initOnCameraReady)
        {
            var deviceNames = WebCamTexture.devices.Select(device => device.name).ToList();
            if (deviceNames.Count == 0)
            {
                Log.Error("No webcam is connected, so webcam play mode cannot start.");
                return false;
            }

            // Exact, case-sensitive match; a saved name that is not connected falls back to the
            // first device in the list.
            var deviceName = deviceNames.Contains(mDeviceNameSetInEditor) ? mDeviceNameSetInEditor : deviceNames[0];
            mWebCamTexAdaptor = mWebCamTexAdaptorProvider(deviceName, new WebCamProfile.ProfileData());
            // Checked before StartCamera calls Play.
            mWebCamTexAdaptor.CheckPermissions();
            StartCamera();

            // HideAndDontSave keeps the runner out of the hierarchy and out of saved scenes;
            // DontDestroyOnLoad keeps it, and so the wait, alive across scene loads.
            var runnerObject = new GameObject("WebCam") { hideFlags = HideFlags.HideAndDontSave };
            UnityEngine.Object.DontDestroyOnLoad(runnerObject);
            mCoroutineRunner = runnerObject.AddComponent<VuforiaCoroutineUtility>();
            // Init returns before the camera is ready; initOnCameraReady runs later, and only if
            // an image arrives within the timeout.
            mCoroutineRunner.StartCoroutineWithTimeout(WaitForFirstFrame(), FIRST_FRAME_TIMEOUT,
                timedOut => OnCameraReady(deviceName, timedOut, initOnCameraReady));
            return true;
        }

        public void StartCamera()
        {
            // Does nothing before Init or after Dispose, when there is no adaptor.
            mWebCamTexAdaptor?.Play();
        }

        public void StopCamera()
        {
            mWebCamTexAdaptor?.Stop();
        }

        public void Dispose()
        {
            // Unhooked first so that PostFrame stops before the buffer is freed; removing a
            // handler that was never added does nothing.
            mEngine.OnBeforeStateUpdated -= PostFrame;
            StopCamera();
            mWebCamTexAdaptor = null;

            if (mCoroutineRunner != null)
            {
                UnityEngine.Object.Destroy(mCoroutineRunner.gameObject);
                mCoroutineRunner = null;
            }

            // Harmless on IntPtr.Zero, and the reset keeps a second Dispose from freeing the same
            // block twice.
            Marshal.FreeHGlobal(mPixelBuffer);
            mPixelBuffer = IntPtr.Zero;
        }

        IEnumerator WaitForFirstFrame()
        {
            // Checked once per frame; the coroutine ends on the first frame in which the texture
            // reports a new image.
            while (!mWebCamTexAdaptor.DidUpdateThisFrame)
            {
                yield return null;
            }
        }

        void OnCameraReady(string deviceName, bool timedOut, Func<bool> initOnCameraReady)
        {
            // On timeout nothing is allocated, the driver is not configured, PostFrame is never
            // hooked and initOnCameraReady is not called.
            if (timedOut)
            {
                Log.Error($"The webcam '{deviceName}' delivered no image.");
                return;
            }

            mWidth = mWebCamTexAdaptor.Texture.width;
            mHeight = mWebCamTexAdaptor.Texture.height;
            // Four bytes per RGBA pixel: 1280x720 gives 3686400 bytes.
            mPixelBuffer = Marshal.AllocHGlobal(mWidth * mHeight * 4);

            // Configured before PostFrame is hooked, so no frame reaches the driver before it
            // knows the mode.
            UnityDriver.Instance.ConfigureDriver(new UnityDriverConfig
            {
                capabilities = Capability.NONE,
                cameraMode = new DriverCameraMode(mWidth, mHeight, FPS, DriverPixelFormat.RGBA8888),
                isAnchorSupported = 0,
                cameraRotationInDegrees = 0u
            });

            mEngine.OnBeforeStateUpdated += PostFrame;
            // Its bool result is not used.
            initOnCameraReady();
        }

        /// <summary>
        /// Posts the webcam image when it changed since the last frame. Unity's rows go bottom-up,
        /// the driver's top-down, so the rows are copied in reverse order.
        /// </summary>
        void PostFrame()
        {
            var webCamTexture = mWebCamTexAdaptor?.Texture as WebCamTexture;
            // Skips textures of any other type, and frames without a new image, so the same image
            // is never posted twice.
            if (webCamTexture == null || !mWebCamTexAdaptor.DidUpdateThisFrame)
            {
                return;
            }

            var pixels = webCamTexture.GetPixels32();
            // If the webcam changes resolution after the first image, frames are dropped here
            // instead of overrunning the buffer.
            if (pixels.Length != mWidth * mHeight)
            {
                return;
            }

            var rowBytes = mWidth * 4;
            unsafe
            {
                fixed (Color32* source = pixels)
                {
                    for (var row = 0; row < mHeight; row++)
                    {
                        // Output row r comes from source row mHeight - 1 - r: with 480 rows, row 0
                        // is source row 479. The source offset counts Color32 pixels, the
                        // destination offset bytes.
                        Buffer.MemoryCopy(source + (mHeight - 1 - row) * mWidth, (byte*)mPixelBuffer + row * rowBytes,
                            rowBytes, rowBytes);
                    }
                }
            }

            var cameraImage = new CameraImage
            {
                Buffer = mPixelBuffer,
                Width = mWidth,
                Height = mHeight,
                Format = DriverPixelFormat.RGBA8888,
                BufferSize = rowBytes * mHeight,
                Timestamp = (long)(Time.unscaledTime * 1e9),
                Intrinsics = new CameraImage.CameraIntrinsics { DistortionCoefficients = new float[8] }
            };

            // Allocated outside the try, so a failed allocation leaves nothing to free; the block
            // is freed right after posting, so it is valid only during the call.
            var pCameraImage = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(CameraImage)));
            try
            {
                Marshal.StructureToPtr(cameraImage, pCameraImage, false);
                UnityDriver.Instance.PostCameraFrame(pCameraImage);
            }
            finally
            {
                Marshal.FreeHGlobal(pCameraImage);
            }
        }
    }
}
