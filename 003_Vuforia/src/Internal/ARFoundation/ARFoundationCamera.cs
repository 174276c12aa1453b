/*
 * Hands an AR Foundation session's camera to the engine. Init creates a hidden runner object that
 * runs a coroutine with a timeout: it checks availability, initializes the session and waits for
 * the camera. OnCameraReady then picks the first camera profile, configures the Unity driver, and
 * starts anchors when the session supports them. Next it hooks engine start and stop to the image
 * and pose providers and calls back. Dispose removes those handlers, stops feeding and anchors,
 * and destroys the runner.
 */
using System;
using System.Collections;
using UnityEngine;
using Vuforia.ARFoundation;
using Vuforia.Internal.Core;
using Vuforia.Internal.ExternalCamera;
using Vuforia.Internal.Utility;
using Vuforia.Internal.VuforiaDriver;

namespace Vuforia.Internal.ARFoundation
{
    /// <summary>
    /// The camera of an AR Foundation session: its images and device poses go to the engine
    /// through the Unity driver while the engine runs, and the engine's anchors become AR
    /// Foundation anchors where the session supports them.
    /// </summary>
    internal class ARFoundationCamera : IExternalCamera
    {
        /// <summary>
        /// Seconds the session has to become available and deliver its camera.
        /// </summary>
        const float CAMERA_READY_TIMEOUT = 10f;

        readonly IEngine mEngine;
        readonly IARFoundationFacade mFacade;
        readonly ARFoundationImageProvider mImageProvider;
        readonly ARFoundationPoseProvider mPoseProvider;
        readonly ARFoundationAnchorManager mAnchorManager;

        VuforiaCoroutineUtility mCoroutineRunner;

        public ARFoundationCamera(IEngine engine, IARFoundationFacade facade, ARFoundationImageProvider imageProvider,
            ARFoundationPoseProvider poseProvider, ARFoundationAnchorManager anchorManager)
        {
            mEngine = engine;
            mFacade = facade;
            mImageProvider = imageProvider;
            mPoseProvider = poseProvider;
            mAnchorManager = anchorManager;
        }

        /// <summary>
        /// Starts the session and calls initOnCameraReady once its camera is ready.
        /// </summary>
        public bool Init(Func<bool> initOnCameraReady)
        {
            // Hidden and kept across scene loads so the coroutine keeps running; Dispose destroys
            // it.
            var runnerObject = new GameObject("ARFoundationCamera") { hideFlags = HideFlags.HideAndDontSave };
            UnityEngine.Object.DontDestroyOnLoad(runnerObject);
            mCoroutineRunner = runnerObject.AddComponent<VuforiaCoroutineUtility>();
            mCoroutineRunner.StartCoroutineWithTimeout(StartSession(), CAMERA_READY_TIMEOUT,
                timedOut => OnCameraReady(timedOut, initOnCameraReady));
            // Returns true at once; readiness is reported only by calling initOnCameraReady, which
            // never happens if the camera fails.
            return true;
        }

        IEnumerator StartSession()
        {
            yield return mFacade.CheckAvailability();
            mFacade.Init();
            yield return mFacade.WaitForCameraReady();
        }

        void OnCameraReady(bool timedOut, Func<bool> initOnCameraReady)
        {
            // A finished wait does not prove the session works, so readiness is checked as well as
            // the timeout.
            if (timedOut || !mFacade.IsARFoundationReady())
            {
                Log.Error("The AR Foundation camera did not become ready.");
                return;
            }

            var profiles = mFacade.GetProfiles();
            // The first profile is the one used, and on an empty list the short-circuit avoids
            // indexing profiles[0].
            if (profiles.Count == 0 || !mFacade.SelectProfile(profiles[0]))
            {
                Log.Error("The AR Foundation camera offers no camera mode that could be selected.");
                return;
            }

            // The driver is given the same profile selected above, and anchor support as 1 or 0.
            UnityDriver.Instance.ConfigureDriver(new UnityDriverConfig
            {
                capabilities = Capability.CAMERA_POSE,
                cameraMode = profiles[0],
                isAnchorSupported = mFacade.IsAnchorSupported ? 1 : 0,
                cameraRotationInDegrees = 0u
            });

            if (mFacade.IsAnchorSupported)
            {
                // The anchor manager is handed the pose provider, which begins feeding only when
                // the engine starts.
                mAnchorManager.Start(mPoseProvider);
            }

            // Subscribed only after setup succeeds, so a camera that fails never starts feeding.
            mEngine.OnVuforiaStarted += StartFeeding;
            mEngine.OnVuforiaStopped += StopFeeding;
            initOnCameraReady();
        }

        void StartFeeding()
        {
            // Poses start first and stop last, so the image provider, which is given the pose
            // provider, never runs without it.
            mPoseProvider.Start();
            mImageProvider.Start(mPoseProvider);
        }

        void StopFeeding()
        {
            mImageProvider.Stop();
            mPoseProvider.Stop();
        }

        public void Dispose()
        {
            mEngine.OnVuforiaStarted -= StartFeeding;
            mEngine.OnVuforiaStopped -= StopFeeding;
            // Called even when feeding never started, so the providers' Stop must accept a
            // provider that is already stopped.
            StopFeeding();
            mAnchorManager.Stop();
            mFacade.Deinit();

            // Null when Init was never called.
            if (mCoroutineRunner != null)
            {
                UnityEngine.Object.Destroy(mCoroutineRunner.gameObject);
                mCoroutineRunner = null;
            }
        }
    }
}
