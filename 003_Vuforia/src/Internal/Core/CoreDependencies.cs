/*
 * Holds the engine and configuration shared across the core in a lazily created singleton that can
 * be replaced. If nothing has been assigned, the first read of Instance builds the defaults: a
 * lifecycle listener that persists across scenes, the log level taken from configuration, and an
 * Engine given one factory per subsystem. Assigning Instance first, for example with an engine
 * built by hand, skips that construction entirely. Setting it to null makes the next read build
 * the defaults again.
 */
using Vuforia.Internal.AreaTargetCapture;
using Vuforia.Internal.ExternalCamera;
using Vuforia.Internal.NativeBridge;
using Vuforia.Internal.Observations;
using Vuforia.Internal.Rendering;
using Vuforia.Internal.SessionRecorder;
using Vuforia.Internal.Utility;
using UnityEngine;

namespace Vuforia.Internal.Core
{
    class CoreDependencies
    {
        public IEngine Engine { get; }
        public VuforiaConfiguration VuforiaConfiguration { get; }

        private static CoreDependencies sInstance;
        public static CoreDependencies Instance
        {
            get { return sInstance ?? (sInstance = CreateDefaultDependencies()); }
            set { sInstance = value; }
        }

        public CoreDependencies(
            IEngine engine,
            VuforiaConfiguration config)
        {
            Engine = engine;
            VuforiaConfiguration = config;
        }

        private static CoreDependencies CreateDefaultDependencies()
        {
            // Ensure Unity calls in core engine components have Unity object context
            var unityLifeCycleGameObject = new GameObject();
            var unityLifeCycleListener = unityLifeCycleGameObject.AddComponent<UnityLifeCycleListener>();
            // DontDestroyOnLoad on the component keeps its root game object, and so the listener,
            // alive across scene loads.
            Object.DontDestroyOnLoad(unityLifeCycleListener);

            var vuforiaConfiguration = VuforiaConfiguration.Instance;
            // The log level is set before the engine is constructed, so any logging done during
            // construction already uses the configured level.
            Log.LogLevel = vuforiaConfiguration.Vuforia.LogLevel;

            // The same configuration instance goes to both the engine and this container.
            return new CoreDependencies(
                new Engine(
                    new NativeEngineFactory(),
                    unityLifeCycleListener,
                    new ObservationProviderFactory(),
                    new StateProcessorFactory(),
                    new VideoBackgroundFactory(),
                    new PlatformControllerFactory(),
                    new CameraControllerFactory(),
                    new WorldOriginProviderFactory(),
                    new ExternalCameraFactory(),
                    new SessionRecorderFactory(),
                    new AreaTargetCaptureFactory(),
                    new ObserverOffsetCalculatorFactory(),
                    new ValidationAreaCaptureFactory(),
                    new ValidationAreaCaptureUploadFactory(),
                    vuforiaConfiguration),
                vuforiaConfiguration);
        }
    }
}
