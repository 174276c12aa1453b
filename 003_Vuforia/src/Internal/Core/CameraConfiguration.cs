using System;
using UnityEngine;
using Vuforia.Utility.ExtensionMethods;

namespace Vuforia.Internal.Core
{
    /// <summary>
    /// Tracks what the video background is set up for: the camera mode and the AR camera's
    /// drawing surface (pixel size and screen orientation). A change of either is reported, so the
    /// render view and the video background are set up again.
    /// </summary>
    internal class CameraConfiguration : ICameraConfiguration
    {
        readonly Func<Camera> mCameraProvider;
        readonly Func<Vector2> mFieldOfViewProvider;

        Action mOnVideoBackgroundConfigChanged;
        CameraMode mCameraDeviceMode;
        bool mIsInitialized;

        int mSurfaceWidth;
        int mSurfaceHeight;
        ScreenOrientation mSurfaceOrientation;

        /// <summary>
        /// The field of view is that of the camera image, in radians.
        /// </summary>
        public CameraConfiguration(Func<Camera> cameraProvider, Func<Vector2> fieldOfViewProvider)
        {
            mCameraProvider = cameraProvider;
            mFieldOfViewProvider = fieldOfViewProvider;
        }

        /// <summary>
        /// Raised on a change of the drawing surface, before the video background change is
        /// reported.
        /// </summary>
        public event Action SurfaceChanged;

        /// <summary>
        /// Where the video background lies in the AR camera's viewport, in pixels.
        /// </summary>
        public Rect VideoBackgroundViewportRect { get; private set; }

        /// <summary>
        /// Records the surface the render view is set up for. Given again with another camera
        /// mode, the camera delivers images of another size, which is reported as a change of the
        /// video background.
        /// </summary>
        public void InitCameraDevice(CameraMode cameraDeviceMode, Action onVideoBackgroundConfigChanged)
        {
            var cameraModeChanged = mIsInitialized && cameraDeviceMode != mCameraDeviceMode;

            mCameraDeviceMode = cameraDeviceMode;
            mOnVideoBackgroundConfigChanged = onVideoBackgroundConfigChanged;
            RecordSurface(mCameraProvider());
            mIsInitialized = true;

            if (cameraModeChanged)
            {
                mOnVideoBackgroundConfigChanged?.InvokeWithExceptionHandling();
            }
        }

        public void CheckForSurfaceChanges(Matrix4x4 projectionMatrix)
        {
            var camera = mCameraProvider();
            if (!mIsInitialized || camera == null)
            {
                return;
            }

            if (camera.pixelWidth == mSurfaceWidth && camera.pixelHeight == mSurfaceHeight &&
                VuforiaRuntimeUtilities.ScreenOrientation == mSurfaceOrientation)
            {
                return;
            }

            RecordSurface(camera);
            UpdateProjectionMatrix(projectionMatrix);

            SurfaceChanged?.InvokeWithExceptionHandling();
            mOnVideoBackgroundConfigChanged?.InvokeWithExceptionHandling();
        }

        /// <summary>
        /// The video background spans the camera image's field of view, centred in the view as the
        /// video background mesh is; a point at tan(fov / 2) in front of the camera lands at
        /// projection[0,0] * tan(fov / 2) in normalized device coordinates. In portrait the image's
        /// width runs along the screen's height.
        /// </summary>
        public void UpdateProjectionMatrix(Matrix4x4 projectionMatrix)
        {
            var camera = mCameraProvider();
            if (camera == null)
            {
                return;
            }

            var fov = mFieldOfViewProvider();
            var orientation = VuforiaRuntimeUtilities.ScreenOrientation;
            var isPortrait = orientation == ScreenOrientation.Portrait ||
                             orientation == ScreenOrientation.PortraitUpsideDown;
            var horizontalFov = isPortrait ? fov.y : fov.x;
            var verticalFov = isPortrait ? fov.x : fov.y;

            var width = Mathf.Tan(horizontalFov / 2f) * projectionMatrix.m00 * camera.pixelWidth;
            var height = Mathf.Tan(verticalFov / 2f) * projectionMatrix.m11 * camera.pixelHeight;

            VideoBackgroundViewportRect = new Rect((camera.pixelWidth - width) / 2f,
                (camera.pixelHeight - height) / 2f, width, height);
        }

        void RecordSurface(Camera camera)
        {
            if (camera != null)
            {
                mSurfaceWidth = camera.pixelWidth;
                mSurfaceHeight = camera.pixelHeight;
            }

            mSurfaceOrientation = VuforiaRuntimeUtilities.ScreenOrientation;
        }
    }
}
