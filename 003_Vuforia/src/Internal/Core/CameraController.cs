using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vuforia.Internal.Utility;
using Vuforia.Internal.Utility.ExtensionMethods;
using Vuforia.Utility.ExtensionMethods;

namespace Vuforia.Internal.Core
{
    /// <summary>
    /// The Unity side of the engine's camera controller: it forwards settings to the native
    /// controller, remembers what was set, keeps the images, field of view and intrinsics of the
    /// latest frame, and gives the AR camera the engine's projection.
    /// </summary>
    internal class CameraController : ICameraController
    {
        readonly IVuCameraController mVuCameraController;
        readonly IDeviceInfo mDeviceInfo;
        readonly Action mOnVideoBackgroundChanged;
        readonly bool mIsUsingARFoundation;
        readonly CameraConfiguration mCameraConfiguration;

        Camera mARCamera;
        List<Image> mImages = new List<Image>();
        Intrinsics mIntrinsics;
        bool mIsInitialized;
        bool mAutomaticFocusPointSelection;

        public CameraController(IVuCameraController vuCameraController, IDeviceInfo deviceInfo,
            Action onVideoBackgroundChanged, bool isUsingARFoundation)
        {
            mVuCameraController = vuCameraController;
            mDeviceInfo = deviceInfo;
            mOnVideoBackgroundChanged = onVideoBackgroundChanged;
            mIsUsingARFoundation = isUsingARFoundation;
            mCameraConfiguration = new CameraConfiguration(() => ARCamera, () => FieldOfViewRads);
            mCameraConfiguration.SurfaceChanged += OnSurfaceChanged;
        }

        #region PROPERTIES

        public ICameraConfiguration CameraConfiguration => mCameraConfiguration;

        /// <summary>
        /// The camera of the VuforiaBehaviour, or the main camera in a scene without one; looked
        /// up again when it has been destroyed.
        /// </summary>
        public Camera ARCamera
        {
            get
            {
                if (mARCamera == null)
                {
                    mARCamera = VuforiaBehaviour.Instance != null
                        ? VuforiaBehaviour.Instance.GetComponent<Camera>()
                        : Camera.main;
                }

                return mARCamera;
            }
        }

        public ScreenOrientation Orientation => VuforiaRuntimeUtilities.ScreenOrientation;

        /// <summary>
        /// Default values when the engine reports no active video mode.
        /// </summary>
        public VideoModeData ActiveVideoMode
        {
            get
            {
                var activeVideoMode = mVuCameraController.GetActiveVideoMode();
                return activeVideoMode.HasValue ? activeVideoMode.Value.ToVideoModeData() : default;
            }
        }

        public CameraMode CameraMode { get; private set; } = CameraMode.MODE_DEFAULT;

        public FocusMode FocusMode { get; private set; } = FocusMode.FOCUS_MODE_NORMAL;

        public bool Flash { get; private set; }

        public Vector2 FieldOfViewRads { get; private set; }

        #endregion // PROPERTIES

        #region LIFECYCLE

        /// <summary>
        /// Runs on every engine start: the AR camera is looked up anew, since a scene change may
        /// have replaced it, and the configuration records the surface the render view is set up
        /// for.
        /// </summary>
        public void Init()
        {
            mARCamera = null;
            mCameraConfiguration.InitCameraDevice(CameraMode, mOnVideoBackgroundChanged);
            mIsInitialized = true;
        }

        #endregion // LIFECYCLE

        #region CAMERA_SETTINGS

        public bool SetActiveVideoMode(CameraMode preset)
        {
            if (!mVuCameraController.SetActiveVideoMode(preset.ToVuCameraVideoModePreset()))
            {
                Log.Error("Failed to set the camera video mode to {0}", preset);
                return false;
            }

            CameraMode = preset;
            // A running camera gets another image size, so the video background is set up again.
            if (mIsInitialized)
            {
                mCameraConfiguration.InitCameraDevice(preset, mOnVideoBackgroundChanged);
            }

            return true;
        }

        /// <summary>
        /// Default values when the camera has no video mode for this camera mode.
        /// </summary>
        public VideoModeData GetVideoMode(CameraMode cameraMode)
        {
            var preset = cameraMode.ToVuCameraVideoModePreset();
            foreach (var videoMode in mVuCameraController.GetVideoModes())
            {
                if (videoMode.presetMode == preset)
                {
                    return videoMode.ToVideoModeData();
                }
            }

            return default;
        }

        public bool SetFocusMode(FocusMode focusMode)
        {
            if (!mVuCameraController.SetFocusMode(focusMode.ToVuCameraFocusMode()))
            {
                Log.Error("Failed to set the camera focus mode to {0}", focusMode);
                return false;
            }

            FocusMode = focusMode;
            return true;
        }

        public bool SetFlash(bool flash)
        {
            if (!mVuCameraController.SetFlashTorchMode(flash))
            {
                Log.Error("Failed to turn the camera flash {0}", flash ? "on" : "off");
                return false;
            }

            Flash = flash;
            return true;
        }

        /// <summary>
        /// Focuses at the screen centre, with a region as wide as the screen.
        /// </summary>
        public void SetFocusPoint()
        {
            var region = CameraRegionOfInterest.Default();
            var roi = new VuCameraRegionOfInterest
            {
                center = new Vector2(region.ScreenPosition.x / Screen.width, region.ScreenPosition.y / Screen.height)
                    .ToVuVector2(),
                extent = region.Extent
            };

            if (!mVuCameraController.SetFocusRegion(roi))
            {
                Log.Error("Failed to set the camera focus point");
            }
        }

        public void EnableAutomaticFocusPointSelection(bool enable)
        {
            mAutomaticFocusPointSelection = enable;
            if (enable)
            {
                SetFocusPoint();
            }
        }

        #endregion // CAMERA_SETTINGS

        #region CAMERA_IMAGES

        public bool RegisterImageFormat(PixelFormat pixelFormat)
        {
            return mVuCameraController.RegisterImageFormat(pixelFormat.ToVuImagePixelFormat());
        }

        public bool UnregisterImageFormat(PixelFormat pixelFormat)
        {
            return mVuCameraController.UnregisterImageFormat(pixelFormat.ToVuImagePixelFormat());
        }

        /// <summary>
        /// Null when the latest frame holds no image of this format.
        /// </summary>
        public Image GetCameraImage(PixelFormat format)
        {
            return mImages.FirstOrDefault(image => image.PixelFormat == format);
        }

        public Intrinsics GetCameraIntrinsics()
        {
            return mIntrinsics;
        }

        #endregion // CAMERA_IMAGES

        #region PER_FRAME_UPDATES

        public void UpdateImages(List<Image> images)
        {
            mImages = images;
        }

        public void UpdateFov(Vector2 fovRadians)
        {
            FieldOfViewRads = fovRadians;
        }

        public void UpdateIntrinsics(Intrinsics intrinsics)
        {
            mIntrinsics = intrinsics;
        }

        /// <summary>
        /// Gives the AR camera the engine's projection, unless see-through eyewear or AR Foundation
        /// own it, and looks for changes of the drawing surface.
        /// </summary>
        public void UpdateCamera(Matrix4x4 projectionMatrix)
        {
            if (!mDeviceInfo.IsSeethruEyewearDevice() && !mIsUsingARFoundation && ARCamera != null)
            {
                ARCamera.projectionMatrix = projectionMatrix;
            }

            mCameraConfiguration.CheckForSurfaceChanges(projectionMatrix);
        }

        public void UpdateProjectionMatrix(Matrix4x4 projectionMatrix)
        {
            mCameraConfiguration.UpdateProjectionMatrix(projectionMatrix);
        }

        public Rect GetVideoBackgroundRectInViewPort()
        {
            return mCameraConfiguration.VideoBackgroundViewportRect;
        }

        #endregion // PER_FRAME_UPDATES

        #region ANDROID_CAMERA_FIELDS

        public IEnumerable<CameraDevice.AndroidDevice.CameraField> GetCameraFields()
        {
            return mVuCameraController.GetCameraFields().Select(field => field.ToCameraField()).ToList();
        }

        public bool GetFieldString(string key, out string value)
        {
            return mVuCameraController.GetFieldString(key, out value);
        }

        public bool SetFieldString(string key, string value)
        {
            return mVuCameraController.SetFieldString(key, value);
        }

        public bool GetFieldLong(string key, out long value)
        {
            return mVuCameraController.GetFieldInt64(key, out value);
        }

        public bool SetFieldLong(string key, long value)
        {
            return mVuCameraController.SetFieldInt64(key, value);
        }

        public bool GetFieldFloat(string key, out float value)
        {
            return mVuCameraController.GetFieldFloat(key, out value);
        }

        public bool SetFieldFloat(string key, float value)
        {
            return mVuCameraController.SetFieldFloat(key, value);
        }

        public bool GetFieldBool(string key, out bool value)
        {
            return mVuCameraController.GetFieldBool(key, out value);
        }

        public bool SetFieldBool(string key, bool value)
        {
            return mVuCameraController.SetFieldBool(key, value);
        }

        public bool GetFieldInt64Range(string key, out CameraDevice.AndroidDevice.Int64Range value)
        {
            var found = mVuCameraController.GetFieldInt64Range(key, out var from, out var to);
            value = new CameraDevice.AndroidDevice.Int64Range { fromInt = from, toInt = to };
            return found;
        }

        public bool SetFieldInt64Range(string key, CameraDevice.AndroidDevice.Int64Range value)
        {
            return mVuCameraController.SetFieldInt64Range(key, value.fromInt, value.toInt);
        }

        #endregion // ANDROID_CAMERA_FIELDS

        /// <summary>
        /// With automatic focus point selection the focus point stays at the centre of the
        /// changed screen.
        /// </summary>
        void OnSurfaceChanged()
        {
            if (mAutomaticFocusPointSelection)
            {
                SetFocusPoint();
            }
        }
    }
}
