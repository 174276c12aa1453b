/*
 * Drives the Vuforia engine through its lifecycle inside Unity: initialization, start, pause,
 * resume, stop, deinitialization, and the per-frame state pump in between. Init only records
 * configuration and requests camera permission. The native engine is created later in
 * InitOnCameraReady, which is reached through the permission callback and the external camera's
 * Init. While running, every Unity Update retries pending platform setup, acquires the latest
 * native state, and hands it with the registered observers to the state processor. Several
 * lifecycle events replay at once to subscribers that attach after their state was reached, and a
 * native engine that stops by itself is forced through stop and deinitialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Vuforia.ARFoundation;
using Vuforia.Internal.AreaTargetCapture;
using Vuforia.Internal.ARFoundation;
using Vuforia.Internal.ExternalCamera;
using Vuforia.Internal.Observations;
using Vuforia.Internal.Observers;
using Vuforia.Internal.Rendering;
using Vuforia.Internal.SessionRecorder;
using Vuforia.Internal.Simulator;
using Vuforia.Internal.Utility;
using Vuforia.UnityRuntimeCompiled;
using Vuforia.Utility.ExtensionMethods;
using UnityObject = UnityEngine.Object;

namespace Vuforia.Internal.Core
{
    /// <summary>
    /// Base implementation of the IEngine interface, agnostic to the Unity version used.
    /// Does not check for platform incompatibilities in initialization.
    /// </summary>
    internal class Engine : IEngine
    {
        /// <summary>
        /// Human-readable messages for init error codes, used only to build the log line when
        /// native engine creation fails; a code not in the map is logged with a generic
        /// unknown-error message instead.
        /// </summary>
        private static readonly IReadOnlyDictionary<VuforiaInitError, string> ERRORS_MAP =
            new Dictionary<VuforiaInitError, string>
            {
                { VuforiaInitError.DEVICE_NOT_SUPPORTED, "Device not supported" },
                { VuforiaInitError.PERMISSION_ERROR, "No camera access" },
                { VuforiaInitError.LICENSE_ERROR, "One or more permissions required by Vuforia Engine are missing or not granted by user (e.g. user may have denied camera access)" },
                { VuforiaInitError.INITIALIZATION, "Engine initialization error" },
                { VuforiaInitError.LICENSE_CONFIG_MISSING_KEY, "Missing license key" },
                { VuforiaInitError.LICENSE_CONFIG_INVALID_KEY, "Invalid license key" },
                { VuforiaInitError.LICENSE_CONFIG_NO_NETWORK_PERMANENT, "Cannot connect to license server (permanent)" },
                { VuforiaInitError.LICENSE_CONFIG_NO_NETWORK_TRANSIENT, "Cannot connect to license server (transient)" },
                { VuforiaInitError.LICENSE_CONFIG_BAD_REQUEST, "License server reported bad request" },
                { VuforiaInitError.LICENSE_CONFIG_KEY_CANCELED, "License key canceled" },
                { VuforiaInitError.LICENSE_CONFIG_PRODUCT_TYPE_MISMATCH, "License product mismatch" },
                { VuforiaInitError.LICENSE_CONFIG_UNKNOWN, "Unknown license error" },
                { VuforiaInitError.DRIVER_CONFIG_LOAD_ERROR, "Vuforia driver library load error" },
                { VuforiaInitError.DRIVER_CONFIG_FEATURE_NOT_SUPPORTED, "Vuforia driver feature not supported by the current license" }
            };

        /// <summary>
        /// Backing delegates for the events whose add accessors replay the notification to
        /// subscribers arriving after the state was reached; the plain events declared further down
        /// have no such replay.
        /// </summary>
        private Action mOnBeforeVuforiaInitialized;
        private Action<VuforiaInitError> mOnVuforiaInitialized;
        private Action mOnVuforiaStarted;
        private Action<VuforiaInitError> mOnVuforiaInitializedPublic;
        private Action<VuforiaInitError> mOnAfterVuforiaInitializedPublic;
        private Action mOnVuforiaStartedPublic;

        /// <summary>
        /// Result code of the last engine creation attempt, converted from the native result; the
        /// OnVuforiaInitialized add accessor treats any value other than NONE as a failure to
        /// replay to late subscribers.
        /// </summary>
        private VuforiaInitError mInitError;

        //Unity Lifecycle listener
        private readonly IUnityLifeCycleListener mUnityLifeCycleListener;

        // Factories
        private readonly IEngineFactory mEngineFactory;
        private readonly ObserverFactory mObserverFactory;
        /// <summary>
        /// Cancelled in Deinit, which ends the single observer creation thread; a new source and
        /// thread are made on each successful initialization.
        /// </summary>
        private CancellationTokenSource mObserverCreationCancellation;

        // Configuration
        private IEngineConfigSet mEngineConfigSet;

        /// <summary>
        /// Native engine handle; IsInitialized is defined purely as this being non-null, so
        /// assigning or clearing it is what moves the object in and out of the initialized state.
        /// </summary>
        private IVuEngine mEngine;

        /// <summary>
        /// Rebuilt on every pass through the shared start path, including resumes, from the current
        /// observation providers and offset calculator; UpdateState uses it each frame.
        /// </summary>
        private IStateProcessor mStateProcessor;

        // Providers
        public IList<IObservationProvider> ObservationProviders { get; } =
            new List<IObservationProvider>();

        //Factories
        private readonly IObservationProviderFactory mObservationProviderFactory;
        private readonly IStateProcessorFactory mStateProcessorFactory;
        private readonly IVideoBackgroundFactory mVideoBackgroundFactory;
        private readonly IPlatformControllerFactory mPlatformControllerFactory;
        private readonly ICameraControllerFactory mCameraControllerFactory;
        private readonly IWorldOriginProviderFactory mWorldOriginProviderFactory;
        private readonly ISessionRecorderFactory mSessionRecorderFactory;
        private readonly IAreaTargetCaptureFactory mAreaTargetCaptureFactory;
        private readonly VuforiaConfiguration mVuforiaConfiguration;
        private readonly IExternalCameraFactory mExternalCameraFactory;
        private readonly IObserverOffsetCalculatorFactory mObserverOffsetCalculatorFactory;
        /// <summary>
        /// Created in InitOnCameraReady; GetActiveFusionProvider reports UNKNOWN while it is null,
        /// and SetupPlatformController hands it the HoloLens coordinate system.
        /// </summary>
        private IPlatformController mPlatformController;

        /// <summary>
        /// Cached once the external camera exists, because it decides whether video background is
        /// rendered, which anchor support check applies, and how the camera controller and world
        /// origin provider are built.
        /// </summary>
        private bool mIsUsingARFoundation;
        /// <summary>
        /// Only meaningful while mEngine is set: IsRunning and IsPaused also require IsInitialized,
        /// so a leftover Paused value after deinitialization reads as not paused.
        /// </summary>
        private EngineState mEngineState;

        // Observers
        private readonly IDictionary<int, IObserver> mObservers = new Dictionary<int, IObserver>();

        // Event Handlers
        public event Action OnBeforeVuforiaInitialized
        {
            // Besides registering, a handler that attaches after initialization runs immediately,
            // because the real invocation in Init has already happened.
            add
            {
                mOnBeforeVuforiaInitialized += value;
                // Unsubscribing and re-subscribing will invoke the handles again.
                // This is to mirror the behavior of the VuforiaBehaviourComponentFactory
                if (IsInitialized && value != null)
                {
                    value.InvokeWithExceptionHandling();
                }
            }
            remove
            {
                mOnBeforeVuforiaInitialized -= value;
            }
        }

        public event Action<VuforiaInitError> OnVuforiaInitialized
        {
            // Replays on both success and failure: after a failed creation mEngine is null but
            // mInitError is not NONE, so the late handler still receives the error code. Before
            // any attempt neither condition holds and nothing is replayed.
            add
            {
                mOnVuforiaInitialized += value;
                // Unsubscribing and re-subscribing will invoke the handles again.
                // This is to mirror the behavior of the VuforiaBehaviourComponentFactory
                if (IsInitialized || mInitError != VuforiaInitError.NONE)
                {
                    value?.InvokeWithExceptionHandling(mInitError);
                }
            }
            remove
            {
                mOnVuforiaInitialized -= value;
            }
        }

        public event Action OnVuforiaStarted
        {
            // Replays only in the Running state. A subscriber added while paused waits for the
            // next public Start, because resuming raises OnVuforiaPaused(false) instead of this
            // event.
            add
            {
                mOnVuforiaStarted += value;
                // Unsubscribing and re-subscribing will invoke the handles again.
                // This is to mirror the behavior of the VuforiaBehaviourComponentFactory
                if (IsRunning && value != null)
                {
                    value.InvokeWithExceptionHandling();
                }
            }
            remove
            {
                mOnVuforiaStarted -= value;
            }
        }

        /// <summary>
        /// These events have no replay: only handlers attached before the pause, stop or
        /// deinitialization are notified.
        /// </summary>
        public event Action<bool> OnVuforiaPaused;
        public event Action OnVuforiaStopped;
        public event Action OnVuforiaDeInitialized;

        /// <summary>
        /// Unlike the internal OnVuforiaInitialized, this variant replays only after a successful
        /// initialization and always passes NONE; a failure reaches it only if it was subscribed
        /// before the attempt.
        /// </summary>
        public event Action<VuforiaInitError> OnVuforiaInitializedPublic
        {
            add
            {
                mOnVuforiaInitializedPublic += value;
                if (IsInitialized && value != null)
                {
                    value.InvokeWithExceptionHandling(VuforiaInitError.NONE);
                }
            }
            remove
            {
                mOnVuforiaInitializedPublic -= value;
            }
        }

        /// <summary>
        /// Raised right after OnVuforiaInitializedPublic on both the success and failure paths, and
        /// replayed to late subscribers by the same rule.
        /// </summary>
        public event Action<VuforiaInitError> OnAfterVuforiaInitializedPublic
        {
            add
            {
                mOnAfterVuforiaInitializedPublic += value;
                if (IsInitialized && value != null)
                {
                    value.InvokeWithExceptionHandling(VuforiaInitError.NONE);
                }
            }
            remove
            {
                mOnAfterVuforiaInitializedPublic -= value;
            }
        }

        /// <summary>
        /// Same replay rule as OnVuforiaStarted: only while the engine is Running.
        /// </summary>
        public event Action OnVuforiaStartedPublic
        {
            add
            {
                mOnVuforiaStartedPublic += value;
                if (IsRunning && value != null)
                {
                    value.InvokeWithExceptionHandling();
                }
            }
            remove
            {
                mOnVuforiaStartedPublic -= value;
            }
        }

        /// <summary>
        /// Each public event is raised right after its internal counterpart, within the same call.
        /// </summary>
        public event Action<bool> OnVuforiaPausedPublic;
        public event Action OnVuforiaStoppedPublic;
        public event Action OnVuforiaDeInitializedPublic;
        /// <summary>
        /// Raised last in Deinit's finally block, after the native engine was disposed but before
        /// fields such as AnchorObserver and mEngine are set to null.
        /// </summary>
        public event Action OnAfterVuforiaDeInitializedPublic;
        /// <summary>
        /// Raised from the application quit/destroy hook once any needed deinitialization has
        /// finished.
        /// </summary>
        public event Action OnApplicationQuit;

        /// <summary>
        /// Raised each frame before the previous state is disposed and the new one is acquired;
        /// OnStateUpdated follows once the state processor has run.
        /// </summary>
        public event Action OnBeforeStateUpdated;

        public event Action OnStateUpdated;

        // State property
        public bool IsInitialized => mEngine != null;
        /// <summary>
        /// Running and Paused are separate states, so IsRunning is false while paused.
        /// </summary>
        public bool IsRunning => IsInitialized && mEngineState == EngineState.Running;
        public bool IsPaused => IsInitialized && mEngineState == EngineState.Paused;
        /// <summary>
        /// Created anew by each Init overload; it is disposed and cleared when engine creation
        /// fails, and again in Deinit.
        /// </summary>
        public IExternalCamera ExternalCamera { get; private set; }
        public ICameraController CameraController { get; private set; }
        public IWorldOriginProvider WorldOriginProvider { get; private set; }
        public IDeviceInfo DeviceInfo { get; }
        public IUniqueIDProvider UniqueIDProvider { get; }
        /// <summary>
        /// Available from construction, but the factory only receives the native engine in
        /// InitOnCameraReady.
        /// </summary>
        public IObserverFactory ObserverFactory => mObserverFactory;
        public IObserverOffsetCalculator ObserverOffsetCalculator { get; private set; }
        public DeviceObserver DeviceObserver { get; private set; }
        public AnchorObserver AnchorObserver { get; private set; }
        public IlluminationObserver IlluminationObserver { get; private set; }
        public IVideoBackgroundRenderer VideoBackgroundRenderer { get; private set; }
        /// <summary>
        /// Disposed and replaced every frame in UpdateState and cleared on stop, so a reference
        /// kept across frames points at a disposed state.
        /// </summary>
        public IVuState CurrentState { get; private set; }
        public ISessionRecorder SessionRecorder { get; private set; }
        /// <summary>
        /// Built with whatever AnchorObserver exists at that moment, possibly null; Deinit destroys
        /// it only when it holds a native capture.
        /// </summary>
        public Vuforia.AreaTargetCapture AreaTargetCapture { get; private set; }
        public IValidationAreaCaptureFactory ValidationAreaCaptureFactory { get; private set; }
        public IValidationAreaCaptureUploadFactory ValidationAreaCaptureUploadFactory { get; private set; }

        /// <summary>
        /// Collects hints set through SetHint before initialization and writes them into the config
        /// set right before the native engine is created.
        /// </summary>
        private readonly InternalEngineHintSetter mInternalEngineHintSetter = new InternalEngineHintSetter();

        /// <summary>
        /// Only stores the factories and builds helpers; no native engine exists until
        /// initialization completes. The external camera monitor is created here once, while the
        /// camera itself is created on each Init call.
        /// </summary>
        internal Engine(IEngineFactory engineFactory,
            IUnityLifeCycleListener unityLifeCycleListener,
            IObservationProviderFactory observationProviderFactory,
            IStateProcessorFactory stateProcessorFactory,
            IVideoBackgroundFactory videoBackgroundFactory,
            IPlatformControllerFactory platformControllerFactory,
            ICameraControllerFactory cameraControllerFactory,
            IWorldOriginProviderFactory worldOriginProviderFactory,
            IExternalCameraFactory externalCameraFactory,
            ISessionRecorderFactory sessionRecorderFactory,
            IAreaTargetCaptureFactory areaTargetCaptureFactory,
            IObserverOffsetCalculatorFactory observerOffsetCalculatorFactory,
            IValidationAreaCaptureFactory validationAreaCaptureFactory,
            IValidationAreaCaptureUploadFactory validationAreaCaptureUploadFactory,
            VuforiaConfiguration vuforiaConfiguration)
        {
            mEngineFactory = engineFactory;
            mUnityLifeCycleListener = unityLifeCycleListener;
            mObservationProviderFactory = observationProviderFactory;
            mStateProcessorFactory = stateProcessorFactory;
            mVideoBackgroundFactory = videoBackgroundFactory;
            mPlatformControllerFactory = platformControllerFactory;
            mCameraControllerFactory = cameraControllerFactory;
            mWorldOriginProviderFactory = worldOriginProviderFactory;
            mExternalCameraFactory = externalCameraFactory;
            mSessionRecorderFactory = sessionRecorderFactory;
            mAreaTargetCaptureFactory = areaTargetCaptureFactory;
            mVuforiaConfiguration = vuforiaConfiguration;
            ValidationAreaCaptureFactory = validationAreaCaptureFactory;
            ValidationAreaCaptureUploadFactory = validationAreaCaptureUploadFactory;
            DeviceInfo = new DeviceInfo(vuforiaConfiguration);
            UniqueIDProvider = new UniqueIDProvider();
            mObserverFactory = new ObserverFactory(this, new UnityMainThreadTaskScheduler(unityLifeCycleListener));
            mObserverOffsetCalculatorFactory = observerOffsetCalculatorFactory;

            mExternalCameraFactory.CreateExternalCameraMonitor(this);

            if (VuforiaRuntimeUtilities.IsMagicLeapDevice() || VuforiaRuntimeUtilities.IsHoloLensDevice())
            {
                // Since Magic Leap device provides its own scaling,
                // disable Vuforia's local scaling.
                // On HoloLens, anchors and other content must be rendered in
                // the same minimal scale as the holographic camera to support
                // future use of the holographic scene units and may otherwise
                // be experienced as rendered too closely.
                mVuforiaConfiguration.Vuforia.DisableVirtualSceneScale();
            }
        }

        /// <summary>
        /// Starts initialization with an optional recording path passed to the config factory. True
        /// only means the request was issued: engine creation runs later in InitOnCameraReady, and
        /// its outcome arrives through OnVuforiaInitialized. A second call returns false while a
        /// config set exists, including while an initialization is still pending.
        /// </summary>
        public bool Init(String recordingPath = null)
        {
            if (mEngineConfigSet != null)
            {
                Log.Error("Vuforia already initialized");
                return false;
            }

            // Raised before the config set is built from mVuforiaConfiguration and before hints
            // are applied, so configuration and hint changes made by these handlers are still
            // picked up.
            mOnBeforeVuforiaInitialized?.InvokeWithExceptionHandling();

            ExternalCamera = mExternalCameraFactory.CreateExternalCamera(this);
            mEngineConfigSet = mEngineFactory.CreateEngineConfig(mVuforiaConfiguration, recordingPath);

            // Local function handed to the permission request. It starts the external camera,
            // which then calls InitOnCameraReady.
            void CameraPermissionCallback()
            {
                ExternalCamera.Init(InitOnCameraReady);
            }
            var permissions = new EnginePermissions();
            permissions.Request(CameraPermissionCallback);

            return true;
        }

        /// <summary>
        /// Same sequence as the recording-path overload, except that the config set is built for
        /// the chosen fusion provider.
        /// </summary>
        public bool Init(FusionProviderOption fusionProviderOption)
        {
            if (mEngineConfigSet != null)
            {
                Log.Error("Vuforia already initialized");
                return false;
            }

            mOnBeforeVuforiaInitialized?.InvokeWithExceptionHandling();

            ExternalCamera = mExternalCameraFactory.CreateExternalCamera(this);
            mEngineConfigSet = mEngineFactory.CreateEngineConfig(mVuforiaConfiguration, fusionProviderOption);

            void CameraPermissionCallback()
            {
                ExternalCamera.Init(InitOnCameraReady);
            }
            var permissions = new EnginePermissions();
            permissions.Request(CameraPermissionCallback);

            return true;
        }

        public enum BuildPreset
        {
            Private = 0,
            Public = 1
        }

        /// <summary>
        /// Maps the native build preset; any value other than PUBLIC becomes Private.
        /// </summary>
        public static BuildPreset GetBuildPreset()
        {
            return VuEngine.GetBuildPreset() == VuEngineBuildPreset.PUBLIC ? BuildPreset.Public : BuildPreset.Private;
        }

        /// <summary>
        /// Driver-based variant: the driver name and user pointer are passed to the config factory,
        /// and the rest matches the other overloads.
        /// </summary>
        public bool Init(String driverName, IntPtr userData)
        {
            if (mEngineConfigSet != null)
            {
                Log.Error("Vuforia already initialized");
                return false;
            }

            mOnBeforeVuforiaInitialized?.InvokeWithExceptionHandling();

            ExternalCamera = mExternalCameraFactory.CreateExternalCamera(this);
            mEngineConfigSet = mEngineFactory.CreateEngineConfig(mVuforiaConfiguration, driverName, userData);

            void CameraPermissionCallback()
            {
                ExternalCamera.Init(InitOnCameraReady);
            }
            var permissions = new EnginePermissions();
            permissions.Request(CameraPermissionCallback);

            return true;
        }

        /// <summary>
        /// Second half of initialization, run once the external camera is ready. It creates the
        /// native engine from the config set. On success it builds observers, renderer, recorder,
        /// capture, camera and platform controllers in this order and raises the initialized
        /// events. On failure it logs the mapped error, releases the config set and camera, and
        /// raises the same events with the error code.
        /// </summary>
        private bool InitOnCameraReady()
        {
            if (IsInitialized)
            {
                Log.Error("Vuforia already initialized");
                return false;
            }

            // The provider list is handed to the state processor built on each start; Deinit
            // clears it.
            RegisterObservationProvider(mObservationProviderFactory.CreateObservationProvider(mVuforiaConfiguration));

            mIsUsingARFoundation = ExternalCamera is ARFoundationCamera;

            // These subscriptions are removed at the start of Deinit.
            mUnityLifeCycleListener.OnApplicationPauseEvent += OnApplicationPause;
            mUnityLifeCycleListener.OnApplicationQuitDestroyEvent += ApplicationQuit;

            // Hints must be written into the config set before CreateEngine reads it; after this
            // point SetHint refuses changes.
            mInternalEngineHintSetter.ApplyInternalHints(mEngineConfigSet);

            mEngine = mEngineFactory.CreateEngine(mEngineConfigSet, out var resultCode);
            // The converted code is kept on success too, so OnVuforiaInitialized and its replay
            // can report it.
            mInitError = VuforiaInitErrorUtil.ToVuforiaInitError(resultCode);
            mObserverFactory.Init(mEngine);
            ValidationAreaCaptureFactory.Init(mEngine);
            ValidationAreaCaptureUploadFactory.Init(mEngine);
            // Example: an INVALID_KEY result code converts to LICENSE_CONFIG_INVALID_KEY and logs
            // "Failed to create Vuforia engine: Invalid license key".
            if (mEngine is null)
            {
                if (!ERRORS_MAP.TryGetValue(mInitError, out var errorMessage))
                {
                    errorMessage = "Unknown Vuforia Engine initialization error";
                }
                Log.Error($"Failed to create Vuforia engine: {errorMessage}");
                mEngineConfigSet?.Dispose();
                // Clearing the config set reopens the guard in each Init overload, so
                // initialization can be retried.
                mEngineConfigSet = null;
                ExternalCamera?.Dispose();
                ExternalCamera = null;

                mOnVuforiaInitialized?.InvokeWithExceptionHandling(mInitError);
                mOnVuforiaInitializedPublic?.InvokeWithExceptionHandling(mInitError);
                mOnAfterVuforiaInitializedPublic?.InvokeWithExceptionHandling(mInitError);

                return false;
            }

            // The engine now exists but is not running; Start must be called to move it to
            // Running.
            mEngineState = EngineState.Stopped;

            // Asynchronous observer creations run on one thread for the engine's lifetime.
            mObserverCreationCancellation = new CancellationTokenSource();
            mObserverFactory.ObserverCreationTaskScheduler = new SingleThreadTaskScheduler(mObserverCreationCancellation.Token);

            // A failure here is only logged and does not abort initialization.
            if (!SetHints())
            {
                Log.Error("Failed to set hints while initializing Vuforia. " +
                          "Check the logs for more details.");
            }

            // See-through eyewear, AR Foundation and simulator play mode are all treated as mixing
            // with an external session, and the device observer factory is told so.
            bool isMixingWithExternalSession = DeviceInfo.IsSeethruEyewearDevice() || mIsUsingARFoundation ||
                                               VuforiaRuntimeUtilities.IsSimulatorPlayMode();
            DeviceObserver = mObserverFactory.CreateDeviceObserver(isMixingWithExternalSession);
            // Webcam play mode always gets a play-mode anchor observer. Elsewhere anchors depend
            // on support, and AnchorObserver stays null when they are unsupported.
            if (VuforiaRuntimeUtilities.IsWebCamPlayMode())
            {
                AnchorObserver = mObserverFactory.CreatePlayModeAnchorObserver();
            }
            else
            {
                // With AR Foundation the facade decides; otherwise any fusion provider except
                // OPEN_GL counts as supporting anchors.
                bool isAnchorSupported = mIsUsingARFoundation
                    ? ARFoundationFacade.Instance.IsAnchorSupported
                    : mEngine.PlatformController.FusionProviderType != VuFusionProviderType.OPEN_GL;
                if (isAnchorSupported)
                {
                    AnchorObserver = mObserverFactory.CreateAnchorObserver(DeviceObserver);
                }
            }

            IlluminationObserver = mObserverFactory.CreateIlluminationObserver();

            // The AR camera is read through a lambda because CameraController is only assigned
            // further down; the lambda defers that read until the renderer needs the camera.
            VideoBackgroundRenderer = mVideoBackgroundFactory.CreateVideoBackgroundRenderer(mEngine.CameraController,
                mVuforiaConfiguration.VideoBackground.VideoBackgroundShader, () => CameraController.ARCamera);

            SessionRecorder = mSessionRecorderFactory.CreateSessionRecorder(mEngine);

            AreaTargetCapture =
                mAreaTargetCaptureFactory.CreateAreaTargetCapture(
                    mEngine.AreaTargetCaptureController,
                    DeviceObserver,
                    AnchorObserver);

            // OnVideoBackgroundConfigChanged is handed to the controller, so a video background
            // change reapplies the render settings and notifies the renderer.
            CameraController = mCameraControllerFactory.Create(mEngine.CameraController, DeviceInfo,
                OnVideoBackgroundConfigChanged, mIsUsingARFoundation);
            WorldOriginProvider = mWorldOriginProviderFactory.CreateWorldOriginProvider(DeviceInfo, mIsUsingARFoundation);

            mPlatformController = mPlatformControllerFactory.Create(mEngine.PlatformController);

            // Applied once the controller exists and before the initialized events, using the
            // configured camera device mode.
            CameraController.SetActiveVideoMode(mVuforiaConfiguration.Vuforia.CameraDeviceMode);

            Log.Info("Vuforia Initialized");

            // On success all three events are raised in this fixed order, as on the failure path.
            mOnVuforiaInitialized?.InvokeWithExceptionHandling(mInitError);
            mOnVuforiaInitializedPublic?.InvokeWithExceptionHandling(mInitError);
            mOnAfterVuforiaInitializedPublic?.InvokeWithExceptionHandling(mInitError);

            return true;
        }

        /// <summary>
        /// Hooked to the application quit/destroy event: it deinitializes only if still
        /// initialized, then always raises OnApplicationQuit.
        /// </summary>
        private void ApplicationQuit()
        {
            if (IsInitialized)
            {
                Deinit();
            }
            OnApplicationQuit?.InvokeWithExceptionHandling();
        }


        /// <summary>
        /// Public start; raises the started events through OnStart, while Resume uses OnResume
        /// instead.
        /// </summary>
        public bool Start()
        {
            return Start(OnStart);
        }

        public bool Stop()
        {
            return Stop(OnStop);
        }

        /// <summary>
        /// Shared start path for Start and Resume. It checks the state, starts the native engine
        /// and marks it Running. It then rebuilds the offset calculator and state processor, queues
        /// HoloLens setup, configures the camera and render view, and subscribes to Unity updates
        /// before running the callback. It returns false without changes when not initialized,
        /// already running, or when the native start fails.
        /// </summary>
        private bool Start(Action onStarted)
        {
            if (!IsInitialized)
            {
                Log.Error("Vuforia not initialized yet");
                return false;
            }

            if (IsRunning)
            {
                Log.Error("Vuforia is already started");
                return false;
            }

            if (!mEngine.Start())
            {
                Log.Error("Failed to start Vuforia");
                return false;
            }

            mEngineState = EngineState.Running;

            // The factory is told whether the external camera is the simulator camera.
            ObserverOffsetCalculator =
                mObserverOffsetCalculatorFactory.Create(ExternalCamera is SimulatorCamera);

            mStateProcessor = mStateProcessorFactory.CreateStateProcessor(
                ObservationProviders, ObserverOffsetCalculator);

            if (VuforiaRuntimeUtilities.IsHoloLensDevice())
            {
                // Queued rather than run now: SetupPlatformController returns false while the
                // coordinate system pointer is still zero, and OnUnityUpdate retries it until it
                // succeeds.
                mDelayedInitializers.Add(new DelayedInitializer(SetupPlatformController));
            }

            if (UnityRuntimeCompiledFacade.Instance.UnityXRBridge.IsOpenXREnabled())
            {
                UnityRuntimeCompiledFacade.Instance.UnityXRBridge.OnTrackingOriginUpdated += TrackingOriginUpdated;
            }

            CameraController.Init();

            SetupRenderController(VuforiaRuntimeUtilities.ScreenOrientation.ToVuforiaScreenOrientation());

            // From here on OnUnityUpdate pumps state every frame, until Stop or an internal engine
            // stop unsubscribes it.
            mUnityLifeCycleListener.UpdateEvent += OnUnityUpdate;

            onStarted();

            Log.Info("Vuforia Started");

            return true;
        }

        /// <summary>
        /// Maps the Unity pause flag: true pauses and false resumes. Pause ignores the call unless
        /// running, and Resume ignores it unless paused.
        /// </summary>
        private void OnApplicationPause(bool isPaused)
        {
            if (isPaused)
            {
                Pause();
            }
            else
            {
                Resume();
            }
        }

        /// <summary>
        /// Goes through the shared stop path with OnPause, then replaces the Stopped state it
        /// leaves with Paused, so Resume can tell a paused engine from a stopped one. Returns false
        /// when not running.
        /// </summary>
        public bool Pause()
        {
            if (!IsRunning)
            {
                return false;
            }

            var stopped = Stop(OnPause);
            if (stopped)
            {
                mEngineState = EngineState.Paused;
            }

            return stopped;
        }

        /// <summary>
        /// Resumes only from Paused, through the shared start path with OnResume. That path already
        /// sets Running, so the assignment below only confirms it.
        /// </summary>
        public bool Resume()
        {
            if (IsRunning || !IsPaused)
            {
                return false;
            }

            var resumed = Start(OnResume);
            if (resumed)
            {
                mEngineState = EngineState.Running;
            }

            return resumed;
        }

        /// <summary>
        /// Hands the HoloLens spatial coordinate system pointer to the platform controller, through
        /// the IUnknown setter under OpenXR and the plain setter otherwise. Returns false off
        /// HoloLens, while the pointer is zero, or when the controller rejects it, which keeps the
        /// delayed initializer retrying.
        /// </summary>
        private bool SetupPlatformController()
        {
            if (VuforiaRuntimeUtilities.IsHoloLensDevice())
            {
                var spatialCoordinateSystemPtr = UnityRuntimeCompiledFacade.Instance.UnityXRBridge.
                    GetHoloLensSpatialCoordinateSystemPtr();

                if (spatialCoordinateSystemPtr == IntPtr.Zero)
                {
                    return false;
                }

                if (UnityRuntimeCompiledFacade.Instance.UnityXRBridge.IsOpenXREnabled())
                {
                    if (!mPlatformController.SetHolographicAppCoordinateSystemFromIUnknown(spatialCoordinateSystemPtr))
                    {
                        Log.Error("Failed to set holographic coordinate system pointer");
                        return false;
                    }
                }
                else if (!mPlatformController.SetHolographicAppCoordinateSystem(spatialCoordinateSystemPtr))
                {
                    Log.Error("Failed to set holographic coordinate system pointer");
                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Called by the camera controller when the video background configuration changes: it
        /// reapplies orientation and render view settings, then lets the renderer react.
        /// </summary>
        private void OnVideoBackgroundConfigChanged()
        {
            SetupRenderController(VuforiaRuntimeUtilities.ScreenOrientation.ToVuforiaScreenOrientation());
            VideoBackgroundRenderer.OnConfigurationChanged();
        }

        /// <summary>
        /// Shared stop path for Stop, Pause and Deinit. From Running it stops the native engine,
        /// sets Stopped, detaches the per-frame and OpenXR handlers, disposes the current state,
        /// then runs the callback. From Paused the native engine is already stopped, so it only
        /// runs the callback, sets Stopped and returns false.
        /// </summary>
        private bool Stop(Action onStopped)
        {
            if (!IsInitialized)
            {
                Log.Error("Vuforia not initialized yet");
                return false;
            }

            // Example: Pause followed by Stop runs OnStop and leaves the state Stopped, yet
            // returns false because nothing native had to stop.
            if (IsPaused)
            {
                onStopped();
                mEngineState = EngineState.Stopped;
                return false;
            }

            if (!IsRunning)
            {
                Log.Error("Vuforia is already stopped");
                return false;
            }

            if (!mEngine.Stop())
            {
                Log.Error("Failed to stop Vuforia");
                return false;
            }

            mEngineState = EngineState.Stopped;

            mUnityLifeCycleListener.UpdateEvent -= OnUnityUpdate;

            if (UnityRuntimeCompiledFacade.Instance.UnityXRBridge.IsOpenXREnabled())
            {
                UnityRuntimeCompiledFacade.Instance.UnityXRBridge.OnTrackingOriginUpdated -= TrackingOriginUpdated;
            }

            Log.Info("Vuforia Stopped");

            // CurrentState is already null when the stopped or paused callbacks run.
            ResetCurrentState();
            onStopped();

            return true;
        }

        /// <summary>
        /// Subscribed only while running under OpenXR; reruns the HoloLens coordinate system setup,
        /// which returns false on other devices.
        /// </summary>
        private void TrackingOriginUpdated()
        {
            // Accounts for OpenXR Unity bridge being set to null at some point
            // in case the device pauses and resumes
            SetupPlatformController();
        }

        /// <summary>
        /// Stop callback: halts video background rendering before raising the stopped events.
        /// </summary>
        private void OnStop()
        {
            VideoBackgroundRenderer.Stop();

            OnVuforiaStopped?.InvokeWithExceptionHandling();
            OnVuforiaStoppedPublic?.InvokeWithExceptionHandling();
        }

        /// <summary>
        /// Pause callback: pauses video background rendering, then reports paused=true on both
        /// events.
        /// </summary>
        private void OnPause()
        {
            VideoBackgroundRenderer.Pause();

            OnVuforiaPaused?.InvokeWithExceptionHandling(true);
            OnVuforiaPausedPublic?.InvokeWithExceptionHandling(true);
        }

        /// <summary>
        /// Start callback: applies the configured focus mode, starts the video background only when
        /// its rendering is enabled, then raises the started events.
        /// </summary>
        private void OnStart()
        {
            CameraController.SetFocusMode(mVuforiaConfiguration.Vuforia.CameraFocusMode);

            if (IsVideoBackgroundRenderingEnabled())
            {
                VideoBackgroundRenderer.Start();
            }

            mOnVuforiaStarted?.InvokeWithExceptionHandling();
            mOnVuforiaStartedPublic?.InvokeWithExceptionHandling();
        }

        /// <summary>
        /// Resume callback: resumes the renderer under the same condition OnStart uses, then
        /// reports paused=false.
        /// </summary>
        private void OnResume()
        {
            if (IsVideoBackgroundRenderingEnabled())
            {
                VideoBackgroundRenderer.Resume();
            }

            OnVuforiaPaused?.InvokeWithExceptionHandling(false);
            OnVuforiaPausedPublic?.InvokeWithExceptionHandling(false);
        }

        /// <summary>
        /// Video background is drawn only when enabled in configuration, and never on see-through
        /// eyewear, with AR Foundation, or in simulator play mode.
        /// </summary>
        private bool IsVideoBackgroundRenderingEnabled()
        {
            return mVuforiaConfiguration.VideoBackground.VideoBackgroundEnabled &&
                   !DeviceInfo.IsSeethruEyewearDevice() && !mIsUsingARFoundation &&
                   !VuforiaRuntimeUtilities.IsSimulatorPlayMode();
        }

        /// <summary>
        /// Tears down in this order: stop if running, clear providers, dispose observers, renderer
        /// and camera, destroy any area target capture, then dispose the native engine. The finally
        /// block raises the deinitialized events and clears the fields even if a disposal throws,
        /// so IsInitialized becomes false before the exception propagates. Lifecycle hooks are
        /// removed first, even when the call then fails because nothing is initialized.
        /// </summary>
        public bool Deinit()
        {
            mUnityLifeCycleListener.OnApplicationPauseEvent -= OnApplicationPause;
            mUnityLifeCycleListener.OnApplicationQuitDestroyEvent -= ApplicationQuit;

            if (!IsInitialized)
            {
                Log.Error("Vuforia not initialized yet");
                return false;
            }

            // A paused engine is not running, so it is not stopped here; Pause already stopped its
            // native engine.
            if (IsRunning)
            {
                Stop(OnStop);
            }

            ObservationProviders.Clear();

            try
            {
                // Values are copied to a list first, so disposal walks a snapshot rather than the
                // live dictionary.
                mObservers.Values.ToList().ForEach(o => o.Dispose());
                mObservers.Clear();

                VideoBackgroundRenderer.Dispose();
                ExternalCamera?.Dispose();
                // A capture lives in the native engine, so it is released before the engine.
                if (AreaTargetCapture?.VuAreaTargetCapture != null)
                {
                    AreaTargetCapture.Destroy();
                }

                mEngine.Dispose();
            }
            finally
            {
                OnVuforiaDeInitialized?.InvokeWithExceptionHandling();
                OnVuforiaDeInitializedPublic?.InvokeWithExceptionHandling();
                OnAfterVuforiaDeInitializedPublic?.InvokeWithExceptionHandling();

                AnchorObserver = null;
                DeviceObserver = null;
                IlluminationObserver = null;
                mEngineConfigSet?.Dispose();
                mEngineConfigSet = null;
                ExternalCamera = null;
                mEngine = null;
                // Ends the observer creation thread; creations still queued never run.
                mObserverCreationCancellation.Cancel();
                SessionRecorder = null;
            }

            Log.Info("Vuforia Deinitialized");

            return true;
        }

        /// <summary>
        /// Sets the view orientation, where a failure is only logged, then configures rendering
        /// from the AR camera. The view resolution comes from its pixel size, the viewport mode is
        /// native platform, and the near/far range comes from its clip planes. Example: a 1920x1080
        /// camera with clip planes 0.05 and 2000 yields a 1920x1080 view with projection range 0.05
        /// to 2000.
        /// </summary>
        private void SetupRenderController(VuViewOrientation orientation)
        {
            if (!mEngine.PlatformController.SetViewOrientation(orientation))
            {
                Log.Error($"Could not set view orientation to {orientation}");
            }
            else
            {
                Log.Debug($"Set view orientation to {orientation}");
            }
            var camera = CameraController.ARCamera;
            var config = new VuRenderViewConfig
            {
                resolution = new VuVector2I { x = camera.pixelWidth, y = camera.pixelHeight }
            };
            mEngine.RenderController.SetRenderViewConfig(config);
            // Currently hard fix to platform native render background
            mEngine.RenderController.SetVideoBackgroundViewportMode(VuVideoBackgroundViewportMode.PLATFORM_NATIVE);
            mEngine.RenderController.SetProjectionMatrixNearFar(new Tuple<float, float>(camera.nearClipPlane, camera.farClipPlane));
        }

        /// <summary>
        /// Observers are keyed by Id; Dictionary.Add throws if an observer with the same Id is
        /// already registered.
        /// </summary>
        public void RegisterObserver(IObserver observer)
        {
            mObservers.Add(observer.Id, observer);
        }

        /// <summary>
        /// Removing an Id that is not registered does nothing.
        /// </summary>
        public void UnregisterObserver(IObserver observer)
        {
            mObservers.Remove(observer.Id);
        }

        /// <summary>
        /// Returns null for an unknown Id.
        /// </summary>
        public IObserver GetObserver(int id)
        {
            return mObservers.TryGetValue(id, out var observer) ? observer : null;
        }

        /// <summary>
        /// A plain list, so the same provider can be added twice; Remove below drops only the first
        /// match.
        /// </summary>
        public void RegisterObservationProvider(IObservationProvider observationProvider)
        {
            ObservationProviders.Add(observationProvider);
        }

        public void UnregisterObservationProvider(IObservationProvider observationProvider)
        {
            ObservationProviders.Remove(observationProvider);
        }

        /// <summary>
        /// Passes straight to the native engine and needs it to exist, which is why SetHints runs
        /// only after engine creation.
        /// </summary>
        public bool SetMaximumSimultaneousTrackedImages(int maxNumberOfTargets)
        {
            return mEngine.SetMaximumSimultaneousTrackedImages(maxNumberOfTargets);
        }

        public bool SetModelTargetRecoWhileExtendedTracked(bool enable)
        {
            return mEngine.SetModelTargetRecoWhileExtendedTracked(enable);
        }

        public bool ResetWorldTracking()
        {
            return mEngine.ResetWorldTracking();
        }

        /// <summary>
        /// Reports UNKNOWN until the platform controller has been created in InitOnCameraReady.
        /// </summary>
        public FusionProviderType GetActiveFusionProvider()
        {
            if (mPlatformController == null)
            {
                Log.Error("Vuforia not started");
                return FusionProviderType.UNKNOWN;
            }

            return mPlatformController.GetFusionProviderType();
        }

        /// <summary>
        /// Hints are stored in the setter and applied at the next engine creation; once
        /// initialized, they are refused with an error.
        /// </summary>
        public void SetHint(int hint, bool value)
        {
            if (IsInitialized)
            {
                Log.Error("Hints can only be set before Vuforia has been initialized.");
                return;
            }
            mInternalEngineHintSetter.SetHint(hint, value);
        }

        /// <summary>
        /// Setup steps that can fail on early frames; each one is retried on every update until it
        /// succeeds, then removed.
        /// </summary>
        IList<DelayedInitializer> mDelayedInitializers = new List<DelayedInitializer>();

        /// <summary>
        /// Per-frame handler while running. It first retries the pending delayed initializers,
        /// collecting the successful ones and removing them after the loop because the list cannot
        /// change during enumeration. It then pumps the engine state.
        /// </summary>
        private void OnUnityUpdate()
        {
            var initializedOnUpdate = new List<DelayedInitializer>();
            foreach (var delayedInitializer in mDelayedInitializers)
            {
                if (delayedInitializer.Initialized)
                {
                    continue;
                }
                if (delayedInitializer.TryInit())
                {
                    initializedOnUpdate.Add(delayedInitializer);
                }
            }
            initializedOnUpdate.ForEach(t => mDelayedInitializers.Remove(t));

            UpdateState();
        }

        /// <summary>
        /// If the native engine has stopped by itself, the forced shutdown runs instead of the
        /// update. Otherwise the previous state is disposed before the next one is acquired, so
        /// only one is held at a time, and the processor passes it to observers, renderer, camera,
        /// world origin and device observer.
        /// </summary>
        private void UpdateState()
        {
            if (!mEngine.Running)
            {
                OnInternalEngineStop();
                return;
            }

            OnBeforeStateUpdated?.InvokeWithExceptionHandling();

            ResetCurrentState();
            CurrentState = mEngine.AcquireLatestState();
            mStateProcessor.ProcessState(CurrentState, mObservers, VideoBackgroundRenderer,
                CameraController, WorldOriginProvider, DeviceObserver);

            OnStateUpdated?.InvokeWithExceptionHandling();
        }

        private void ResetCurrentState()
        {
            CurrentState?.Dispose();
            CurrentState = null;
        }

        /// <summary>
        /// Uses the non-short-circuit &amp; so both native calls run even when the first fails; the
        /// result is true only if both succeed. Example: false from the image limit and true from
        /// the reco flag still sets the reco flag and returns false.
        /// </summary>
        private bool SetHints()
        {
            var internalConfiguration = mVuforiaConfiguration.Vuforia;
            return SetMaximumSimultaneousTrackedImages(internalConfiguration.MaxSimultaneousImageTargets) &
                   SetModelTargetRecoWhileExtendedTracked(internalConfiguration.ContinuousModelTargetSearch);
        }

        /// <summary>
        /// Forcefully handles the situation where Vuforia has stopped for some
        /// unknown reason, i.e. withdrawing the license.
        /// </summary>
        private void OnInternalEngineStop()
        {
            // Repeats Stop's cleanup without a native stop call, since the engine is no longer
            // running, then runs the stop callback and full deinitialization. Deinit sees Stopped
            // and does not try to stop again.
            Log.Error("Vuforia stopped for unknown reason. Please check if your license is valid.");
            mEngineState = EngineState.Stopped;
            mUnityLifeCycleListener.UpdateEvent -= OnUnityUpdate;

            if (UnityRuntimeCompiledFacade.Instance.UnityXRBridge.IsOpenXREnabled())
            {
                UnityRuntimeCompiledFacade.Instance.UnityXRBridge.OnTrackingOriginUpdated -= TrackingOriginUpdated;
            }

            ResetCurrentState();
            // Calling the shutdown functions since it is possible the previous
            // Vuforia session's resources are still in use when application quits.
            // This will cause issues with assets that aren't cleared properly
            OnStop();
            Deinit();
        }

        /// <summary>
        /// Wraps a setup step that reports success; once it succeeds the result is cached, and the
        /// step is never invoked again.
        /// </summary>
        private class DelayedInitializer
        {
            private readonly Func<bool> mInitAction;

            public bool Initialized { get; private set; }

            public DelayedInitializer(Func<bool> initAction)
            {
                mInitAction = initAction;
            }

            public bool TryInit()
            {
                if (!Initialized)
                {
                    Initialized = mInitAction.Invoke();
                }
                return Initialized;
            }
        }

        /// <summary>
        /// Stopped is the zero value, so a newly constructed Engine starts Stopped. Paused is a
        /// separate value so Resume and Stop can tell a paused engine apart.
        /// </summary>
        private enum EngineState
        {
            Stopped = 0,
            Running = 1,
            Paused = 2
        }
    }
}
