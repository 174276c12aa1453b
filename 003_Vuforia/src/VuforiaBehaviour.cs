using Vuforia.Internal;
using Vuforia.Internal.ExternalCamera;
using Vuforia.Internal.Core;
using UnityEngine;
using System;
using Log = Vuforia.Internal.Utility.Log;

namespace Vuforia
{
    /// <summary>
    /// Use VuforiaBehaviour as singleton instance
    /// Please add the VuforiaBehaviour component to 
    /// your scene using the Unity editor MenuItems or inspector
    /// </summary>
    public class VuforiaBehaviour : VuforiaMonoBehaviour
    {
        static VuforiaBehaviour sInstance;

        [HideInInspector]
        [SerializeField]
        WorldCenterMode mWorldCenterMode = WorldCenterMode.DEVICE;
        [HideInInspector]
        [SerializeField]
        ObserverBehaviour mWorldCenter;

        /// <summary>
        /// Gets the world center mode
        /// </summary>
        public WorldCenterMode WorldCenterMode => mWorldCenterMode;

        /// <summary>
        /// Gets the observer used as world center
        /// </summary>
        public ObserverBehaviour WorldCenter => mWorldCenter;

        internal IEngine mEngine;
        IObserverRegistry mObserversRegistry;

        /// <summary>
        /// Gets the singleton instance
        /// </summary>
        public static VuforiaBehaviour Instance
        {
            get
            {
                // Falls back to a scene search when Awake has not yet run or the instance was
                // destroyed; this can still return null.
                if (sInstance == null)
                {
                    sInstance = FindObjectOfType<VuforiaBehaviour>();
                }
                return sInstance;
            }
        }

        /// <summary>
        /// Gets the <see cref="Vuforia.CameraDevice"/> instance
        /// </summary>
        public CameraDevice CameraDevice { get; private set; }

        /// <summary>
        /// Gets the <see cref="Vuforia.ObserverFactory"/> instance
        /// </summary>
        public ObserverFactory ObserverFactory { get; private set; }

        /// <summary>
        /// Gets the <see cref="Vuforia.DevicePoseBehaviour"/> instance
        /// This can be used to control the device pose:
        /// call StartTracking(), StopTracking() or ResetTracking()
        /// </summary>
        public DevicePoseBehaviour DevicePoseBehaviour { get; private set; }

        /// <summary>
        /// Gets the SessionRecorder used to work with recorded sessions.
        /// </summary>
        ///
        /// <exception cref="System.Exception">
        /// If Vuforia has not been initialized.
        /// </exception>
        public ISessionRecorder SessionRecorder
        {
            get
            {
                // The recorder exists only once the engine has one; accessing it earlier throws
                // instead of returning null.
                if (mEngine?.SessionRecorder == null)
                {
                    throw new Exception("Vuforia not initialized");
                }

                return mEngine.SessionRecorder;
            }
        }

        /// <summary>
        /// Gets the <see cref="Vuforia.VideoBackground"/> instance
        /// </summary>
        public VideoBackground VideoBackground { get; private set; }

        /// <summary>
        /// Gets the <see cref="Vuforia.World"/> instance
        /// </summary>
        public World World { get; private set; }

        void Awake()
        {
            // A second instance logs and returns without wiring anything, so its engine field
            // stays null and every later check on it fails through CheckUnique.
            if (sInstance != null && sInstance != this)
            {
                Log.Error("There may be only one VuforiaBehaviour instance in the scene");
                return;
            }

            sInstance = this;

            mEngine = CoreDependencies.Instance.Engine;
            World = new World(mEngine);
            CameraDevice = new CameraDevice(mEngine);
            ObserverFactory = new ObserverFactory(this, mEngine);
            DevicePoseBehaviour = ObserverFactory.CreateDevicePoseBehaviour(gameObject, ShouldStartPositionalDeviceTracking());

            mEngine.OnAfterVuforiaInitializedPublic += VuforiaInitialized;
            mEngine.OnAfterVuforiaDeInitializedPublic += VuforiaDeinitialized;
        }

        /// <summary>
        /// Only the registered singleton may drive the engine; duplicates return false so their
        /// lifecycle callbacks and setters do nothing.
        /// </summary>
        bool CheckUnique(bool reportError = false)
        {
            if (sInstance == this)
            {
                return true;
            }

            if (reportError)
            {
                Log.Error("There is already another active VuforiaBehaviour instance");
            }

            return false;
        }

        /// <summary>
        /// Sets the maximum number of image targets to track using ObserverBehaviours
        /// </summary>
        public bool SetMaximumSimultaneousTrackedImages(int maxNumberOfTargets)
        {
            if (!CheckUnique(reportError: true))
            {
                return false;
            }
            if (!mEngine.SetMaximumSimultaneousTrackedImages(maxNumberOfTargets))
            {
                Log.Error("Failed to set Maximum Simultaneous Tracked Images. See the logs for more details.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Enables recognition of Model Targets while Extended Tracking is in progress.
        /// </summary>
        public bool SetModelTargetRecoWhileExtendedTracked(bool enable)
        {
            if (!CheckUnique(reportError: true))
            {
                return false;
            }
            if (!mEngine.SetModelTargetRecoWhileExtendedTracked(enable))
            {
                Log.Error("Failed to set Model Target Continuous Search. See the logs for more details.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets the world center mode and optionally the world center using an ObserverBehaviour tranformation
        /// </summary>
        public void SetWorldCenter(WorldCenterMode wcm, ObserverBehaviour observerBehaviour)
        {
            if (!CheckUnique(reportError: true))
            {
                return;
            }
            // Specific-target mode needs an observer to read the origin from; the call is rejected
            // and the previous mode kept.
            if (wcm == WorldCenterMode.SPECIFIC_TARGET && observerBehaviour == null)
            {
                Log.Error("World Center Mode \"Specific Target\" selected but no ObserverBehaviour provided. Setting World Center Mode failed");
                return;
            }

            mWorldCenterMode = wcm;
            mWorldCenter = observerBehaviour;

            // Before the engine has a camera controller only the fields are stored;
            // VuforiaInitialized passes them on later.
            if (mEngine?.CameraController != null)
            {
                // The observer ID is read lazily through the delegate, so in modes other than
                // specific target a null observer is only dereferenced if the provider invokes it.
                mEngine.WorldOriginProvider.SetWorldOrigin(wcm, () => observerBehaviour.ID);
            }
        }

        /// <summary>
        /// Read from the shared configuration, so this decides whether device tracking starts
        /// automatically with the pose behaviour.
        /// </summary>
        static bool ShouldStartPositionalDeviceTracking()
        {
            return CoreDependencies.Instance.VuforiaConfiguration.DeviceTracker.AutoInitAndStartTracker;
        }

        void VuforiaInitialized(VuforiaInitError code)
        {
            if (code != VuforiaInitError.NONE)
            {
                return;
            }
            // An external camera that needs re-initialisation leaves the component half set up: no
            // registry, video background or engine start until a later initialisation succeeds.
            if (ExternalCameraMonitor.DoesCameraRequireReinit(mEngine.ExternalCamera))
            {
                return;
            }

            // Keeps the screen awake while tracking; a sleeping device would stop the camera feed.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            mObserversRegistry = new ObserverRegistryFactory().CreateObserversRegistry(mEngine);
            CameraDevice.Init();
            World.Init(mObserversRegistry);
            DevicePoseBehaviour.RegisterObserver(mEngine.DeviceObserver);
            VideoBackground = new VideoBackground(mEngine.VideoBackgroundRenderer);
            // Re-applies the serialized mode and center now that the engine exists, since a call
            // made before initialisation only stored the values.
            SetWorldCenter(mWorldCenterMode, mWorldCenter);
            // A component disabled before initialisation finished does not start the engine here;
            // OnEnable resumes it later.
            if (enabled)
            {
                mEngine.Start();
            }
        }

        void VuforiaDeinitialized()
        {
            Deinit();
        }

        void Deinit()
        {
            VideoBackground = null;
            World.Deinit();
            CameraDevice.Deinit();
        }

        void OnEnable()
        {
            if (!CheckUnique())
            {
                return;
            }

            // Resume only applies after initialisation and a prior pause or stop; the first start
            // happens in VuforiaInitialized.
            if (mEngine.IsInitialized && !mEngine.IsRunning && !ExternalCameraMonitor.DoesCameraRequireReinit(mEngine.ExternalCamera))
            {
                mEngine.Resume();
            }
        }

        void OnDisable()
        {
            if (!CheckUnique())
            {
                return;
            }

            // Only pause engine if running, so that we don't try to pause on platforms where this is not supported
            if (mEngine != null && mEngine.IsRunning)
            {
                mEngine.Pause();
            }
        }

        void OnDestroy()
        {
            if (!CheckUnique())
            {
                return;
            }

            if (mEngine == null)
            {
                return;
            }

            // Stop is sent for both running and paused engines so a paused session is also shut
            // down before deinitialising.
            if (mEngine.IsRunning || mEngine.IsPaused)
            {
                mEngine.Stop();
            }

            Deinit();

            // The property is cleared before Destroy so no caller reaches a component that is
            // being destroyed.
            var devicePoseBehaviour = DevicePoseBehaviour;
            if (devicePoseBehaviour != null)
            {
                DevicePoseBehaviour = null;
                Destroy(devicePoseBehaviour);
            }

            // Unsubscribing matters because the engine comes from a shared dependency container
            // and can outlive this component, which would otherwise still receive callbacks.
            mEngine.OnAfterVuforiaInitializedPublic -= VuforiaInitialized;
            mEngine.OnAfterVuforiaDeInitializedPublic -= VuforiaDeinitialized;
            // Clearing the singleton lets a later scene's component register itself in Awake.
            sInstance = null;
        }
    }
}
