using System;
using UnityEngine.SceneManagement;
using Vuforia.Internal.ARFoundation;
using Vuforia.Internal.Core;
using Vuforia.Internal.Simulator;

namespace Vuforia.Internal.ExternalCamera
{
    /// <summary>
    /// Monitors the scene to detect changes in the type of camera that is required when they occur.
    /// </summary>
    class ExternalCameraMonitor
    {
        readonly IEngine mEngine;
        bool mVuforiaInScene;

        public ExternalCameraMonitor(IEngine engine)
        {
            mEngine = engine;
            // Subscribes on construction and unsubscribes only when the finalizer runs.
            SceneManager.sceneLoaded += SceneLoaded;
        }

        ~ExternalCameraMonitor()
        {
            SceneManager.sceneLoaded -= SceneLoaded;
        }

        /// <summary>
        /// True when the camera's exact runtime type differs from the type the current scene and
        /// play mode need.
        /// </summary>
        public static bool DoesCameraRequireReinit(IExternalCamera camera)
        {
            return camera.GetType() != GetRequiredExternalCameraType();
        }

        internal void SceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // If we're additively loading a scene that contains Vuforia content on top of a scene we've already loaded,
            // we only need to check if there's Vuforia content the first time this happens, as the camera type cannot have changed since then.
            if (mode == LoadSceneMode.Additive && mVuforiaInScene)
            {
                return;
            }

            // The flag is recomputed on every single load and on the first additive load that
            // finds Vuforia content.
            mVuforiaInScene = VuforiaRuntimeUtilities.AreVuforiaMonoBehavioursInScene();
            if (!mVuforiaInScene)
            {
                return;
            }

            if (!mEngine.IsInitialized)
            {
                return;
            }

            // The engine is shut down before Vuforia is attached to the new main camera, and then
            // started again, so the next init creates a camera of the right type.
            if (DoesCameraRequireReinit(mEngine.ExternalCamera))
            {
                mEngine.Deinit();
                VuforiaRuntimeUtilities.AttachVuforiaToMainCamera(scene, mode);
                mEngine.Init();
            }
        }

        /// <summary>
        /// The checks run in the same order as in ExternalCameraFactory, so the type required here
        /// matches what the factory creates.
        /// </summary>
        static Type GetRequiredExternalCameraType()
        {
            if (VuforiaRuntimeUtilities.IsARFoundationScene())
            {
                return typeof(ARFoundationCamera);
            }

            if (VuforiaRuntimeUtilities.IsWebCamPlayMode())
            {
                return typeof(WebCam);
            }

            if (VuforiaRuntimeUtilities.IsSimulatorPlayMode())
            {
                return typeof(SimulatorCamera);
            }

            return typeof(NullExternalCamera);
        }
    }
}
