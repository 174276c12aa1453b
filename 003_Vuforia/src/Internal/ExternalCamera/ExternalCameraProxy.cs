/*
 * Chooses and builds the external camera for the current play mode. The checks run in order: AR
 * Foundation scene, then webcam, then simulator play mode, and the first match wins.
 * NullExternalCamera is the fallback. The factory also creates the ExternalCameraMonitor.
 * NullExternalCamera has no device to prepare, so its Init just runs the supplied callback.
 */
using System;
using Vuforia.ARFoundation;
using Vuforia.Internal.ARFoundation;
using Vuforia.Internal.Core;
using Vuforia.Internal.Simulator;

namespace Vuforia.Internal.ExternalCamera
{
    /// <summary>
    /// Factory for creating the right external camera type for the current Play Mode.
    /// </summary>
    class ExternalCameraFactory : IExternalCameraFactory
    {
        public IExternalCamera CreateExternalCamera(IEngine engine)
        {
            // This order must match GetRequiredExternalCameraType in ExternalCameraMonitor, which
            // reinitializes the engine after a scene load whenever the camera's type differs from
            // that method's result.
            if (VuforiaRuntimeUtilities.IsARFoundationScene())
            {
                return CreateARFoundationCamera(engine);
            }

            if (VuforiaRuntimeUtilities.IsWebCamPlayMode())
            {
                return CreateWebCam(engine);
            }

            if (VuforiaRuntimeUtilities.IsSimulatorPlayMode())
            {
                return CreateSimulatorCamera(engine);
            }

            return new NullExternalCamera();
        }

        public ExternalCameraMonitor CreateExternalCameraMonitor(IEngine engine)
        {
            return new ExternalCameraMonitor(engine);
        }

        IExternalCamera CreateARFoundationCamera(IEngine engine)
        {
            // All four AR Foundation helpers share the same ARFoundationFacade.Instance.
            return new ARFoundationCamera(
                engine,
                ARFoundationFacade.Instance,
                new ARFoundationImageProvider(ARFoundationFacade.Instance),
                new ARFoundationPoseProvider(ARFoundationFacade.Instance),
                new ARFoundationAnchorManager(ARFoundationFacade.Instance));
        }

        IExternalCamera CreateWebCam(IEngine engine)
        {
            var config = VuforiaConfiguration.Instance.WebCam;
            // A global side effect of the webcam path: the player keeps running when it loses
            // focus, and the setting stays on after this call.
            UnityEngine.Application.runInBackground = true;
            return new WebCam(
                engine,
                config.RenderTextureLayer,
                config.DeviceNameSetInEditor,
                new WebCamTexAdaptorProvider(
                    (string name, WebCamProfile.ProfileData profileData) =>
                                                                new WebCamTexAdaptor(name, profileData)));
        }

        IExternalCamera CreateSimulatorCamera(IEngine engine)
        {
            return new SimulatorCamera(engine);
        }
    }

    class NullExternalCamera : IExternalCamera
    {
        public bool Init(Func<bool> initOnCameraReady)
        {
            // Calls initOnCameraReady right away, since there is no camera to wait for, and
            // returns its result.
            return initOnCameraReady();
        }

        // There is nothing to dispose, this method exists to fulfill the IDisposable interface,
        // which can again not be removed from the IExternalCamera interface due to API compatibility.
        public void Dispose()
        {
            // Nothing to dispose
        }
    }
}
