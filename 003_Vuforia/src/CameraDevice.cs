using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vuforia.Internal.Core;
using Vuforia.Internal.Utility;

namespace Vuforia
{
    /// <summary>
    /// The device camera: focus, flash and video mode, the camera images and intrinsics of the
    /// current frame, and the fields of an Android camera. It is usable between the engine's
    /// initialization and deinitialization; before that every setter returns false and every
    /// getter its default.
    /// </summary>
    public class CameraDevice
    {
        /// <summary>
        /// The types of the camera fields that an Android camera exposes.
        /// </summary>
        public static class AndroidDevice
        {
            /// <summary>
            /// One camera field: its key and the type of its value.
            /// </summary>
            public class CameraField
            {
                public enum DataType
                {
                    TypeString,
                    TypeInt64,
                    TypeFloat,
                    TypeBool,
                    TypeInt64Range
                }

                public DataType Type { get; set; }

                public string Key { get; set; }
            }

            /// <summary>
            /// The value of a field of type TypeInt64Range.
            /// </summary>
            public struct Int64Range
            {
                public long fromInt;
                public long toInt;
            }
        }

        readonly IEngine mEngine;
        ICameraController mCameraController;

        internal CameraDevice(IEngine engine)
        {
            mEngine = engine;
        }

        internal void Init()
        {
            mCameraController = mEngine.CameraController;
        }

        internal void Deinit()
        {
            mCameraController = null;
        }

        #region PUBLIC_PROPERTIES

        /// <summary>
        /// The video mode the camera runs in.
        /// </summary>
        public VideoModeData ActiveVideoMode => IsInitialized() ? mCameraController.ActiveVideoMode : default;

        /// <summary>
        /// The camera mode last set through SetActiveVideoMode or the configuration.
        /// </summary>
        public CameraMode CameraMode => IsInitialized() ? mCameraController.CameraMode : CameraMode.MODE_DEFAULT;

        public FocusMode FocusMode => IsInitialized() ? mCameraController.FocusMode : FocusMode.FOCUS_MODE_NORMAL;

        /// <summary>
        /// True while the flash torch is on.
        /// </summary>
        public bool Flash => IsInitialized() && mCameraController.Flash;

        /// <summary>
        /// The horizontal (x) and vertical (y) field of view of the camera, in radians.
        /// </summary>
        public Vector2 FieldOfViewRads => IsInitialized() ? mCameraController.FieldOfViewRads : Vector2.zero;

        #endregion // PUBLIC_PROPERTIES

        #region PUBLIC_METHODS

        public bool SetActiveVideoMode(CameraMode preset)
        {
            return IsInitialized() && mCameraController.SetActiveVideoMode(preset);
        }

        /// <summary>
        /// The video mode the camera would run in with the given camera mode.
        /// </summary>
        public VideoModeData GetVideoMode(CameraMode cameraMode)
        {
            return IsInitialized() ? mCameraController.GetVideoMode(cameraMode) : default;
        }

        public bool SetFocusMode(FocusMode focusMode)
        {
            return IsInitialized() && mCameraController.SetFocusMode(focusMode);
        }

        /// <summary>
        /// Focuses the camera at the centre of the screen.
        /// </summary>
        public void SetFocusPoint()
        {
            if (IsInitialized())
            {
                mCameraController.SetFocusPoint();
            }
        }

        /// <summary>
        /// While enabled, the focus point follows the centre of the screen when the screen changes.
        /// </summary>
        public void EnableAutomaticFocusPointSelection(bool enable)
        {
            if (IsInitialized())
            {
                mCameraController.EnableAutomaticFocusPointSelection(enable);
            }
        }

        public bool SetFlash(bool flash)
        {
            return IsInitialized() && mCameraController.SetFlash(flash);
        }

        /// <summary>
        /// Asks the camera for images in this format from the next frame on. Each successful
        /// registration should be balanced by UnregisterImageFormat.
        /// </summary>
        public bool RegisterImageFormat(PixelFormat pixelFormat)
        {
            return IsInitialized() && mCameraController.RegisterImageFormat(pixelFormat);
        }

        public bool UnregisterImageFormat(PixelFormat pixelFormat)
        {
            return IsInitialized() && mCameraController.UnregisterImageFormat(pixelFormat);
        }

        /// <summary>
        /// The camera image of the current frame in the given format; null when the frame holds
        /// none, e.g. because the format was not registered. The image is valid for this frame.
        /// </summary>
        public Image GetCameraImage(PixelFormat format)
        {
            return IsInitialized() ? mCameraController.GetCameraImage(format) : null;
        }

        /// <summary>
        /// The intrinsics of the current camera frame; null before the first frame.
        /// </summary>
        public Intrinsics GetCameraIntrinsics()
        {
            return IsInitialized() ? mCameraController.GetCameraIntrinsics() : null;
        }

        #endregion // PUBLIC_METHODS

        #region ANDROID_CAMERA_FIELDS

        public IEnumerable<AndroidDevice.CameraField> GetCameraFields()
        {
            return IsInitialized() ? mCameraController.GetCameraFields() : Enumerable.Empty<AndroidDevice.CameraField>();
        }

        public bool GetFieldString(string key, out string value)
        {
            value = null;
            return IsInitialized() && mCameraController.GetFieldString(key, out value);
        }

        public bool SetFieldString(string key, string value)
        {
            return IsInitialized() && mCameraController.SetFieldString(key, value);
        }

        public bool GetFieldLong(string key, out long value)
        {
            value = 0;
            return IsInitialized() && mCameraController.GetFieldLong(key, out value);
        }

        public bool SetFieldLong(string key, long value)
        {
            return IsInitialized() && mCameraController.SetFieldLong(key, value);
        }

        public bool GetFieldFloat(string key, out float value)
        {
            value = 0;
            return IsInitialized() && mCameraController.GetFieldFloat(key, out value);
        }

        public bool SetFieldFloat(string key, float value)
        {
            return IsInitialized() && mCameraController.SetFieldFloat(key, value);
        }

        public bool GetFieldBool(string key, out bool value)
        {
            value = false;
            return IsInitialized() && mCameraController.GetFieldBool(key, out value);
        }

        public bool SetFieldBool(string key, bool value)
        {
            return IsInitialized() && mCameraController.SetFieldBool(key, value);
        }

        public bool GetFieldInt64Range(string key, out AndroidDevice.Int64Range value)
        {
            value = default;
            return IsInitialized() && mCameraController.GetFieldInt64Range(key, out value);
        }

        public bool SetFieldInt64Range(string key, AndroidDevice.Int64Range value)
        {
            return IsInitialized() && mCameraController.SetFieldInt64Range(key, value);
        }

        #endregion // ANDROID_CAMERA_FIELDS

        bool IsInitialized()
        {
            if (mCameraController == null)
            {
                Log.Warning("The camera device is not available before the engine is initialized.");
                return false;
            }

            return true;
        }
    }
}
