using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.Host;
using Vuforia.Internal;
using Vuforia.Internal.AreaTargetCapture;
using Vuforia.Internal.Core;
using Vuforia.Internal.ExternalCamera;
using Vuforia.Internal.NativeBridge;
using Vuforia.Internal.Observations;
using Vuforia.Internal.Rendering;
using Vuforia.Internal.SessionRecorder;

// The Unity stand-in's player and the SDK's singletons are process-wide.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Vuforia.Tests
{
    /// <summary>
    /// Where the tests begin: behind the licence check and the Developer Agreement check. The
    /// dependencies are the program's own (CoreDependencies.CreateDefaultDependencies) except the
    /// engine factory, whose config set holds every config of the program's but the licence config,
    /// and the engine is initialized through Engine.Init instead of VuforiaApplication.Initialize.
    /// </summary>
    internal static class BehindTheChecks
    {
        /// <summary>
        /// A fresh player (the last one quits first, so its objects are destroyed), with the SDK's
        /// singletons cleared and the log lines collected.
        /// </summary>
        public static List<string> StartPlayer()
        {
            if (Player.IsRunning)
            {
                Player.Quit();
            }
            Player.Reset();
            StaticInstances.Clear();
            var log = new List<string>();
            Player.Logged += (level, text) => log.Add(level + ": " + text);
            return log;
        }

        /// <summary>
        /// Installs the program's dependencies with the engine factory below.
        /// </summary>
        public static IEngine CreateDependencies()
        {
            var listener = new GameObject().AddComponent<UnityLifeCycleListener>();
            var configuration = VuforiaConfiguration.Instance;
            CoreDependencies.Instance = new CoreDependencies(
                new Engine(new EngineFactoryWithoutLicence(), listener, new ObservationProviderFactory(),
                    new StateProcessorFactory(), new VideoBackgroundFactory(), new PlatformControllerFactory(),
                    new CameraControllerFactory(), new WorldOriginProviderFactory(), new ExternalCameraFactory(),
                    new SessionRecorderFactory(), new AreaTargetCaptureFactory(), new ObserverOffsetCalculatorFactory(),
                    new ValidationAreaCaptureFactory(), new ValidationAreaCaptureUploadFactory(), configuration),
                configuration);
            return CoreDependencies.Instance.Engine;
        }

        /// <summary>
        /// Initializes the engine behind the checks with a scene holding an AR camera (Camera and
        /// VuforiaBehaviour) and what buildScene adds, and runs the first frame, in which the engine
        /// starts; returns the camera's VuforiaBehaviour. The
        /// dependencies are made in play mode, where the configuration fills the editor preferences.
        /// </summary>
        public static VuforiaBehaviour StartArScene(Action buildScene = null)
        {
            IEngine engine = null;
            VuforiaBehaviour behaviour = null;
            SynchronizationContext mainThread = null;
            Player.Start("Main", () =>
            {
                engine = CreateDependencies();
                mainThread = UnityEngine.Object.FindObjectOfType<UnityLifeCycleListener>().UnitySynchronizationContext;
                var arCamera = new GameObject("ARCamera");
                arCamera.AddComponent<Camera>();
                behaviour = arCamera.AddComponent<VuforiaBehaviour>();
                buildScene?.Invoke();
            });
            // Called as a script calls it: on the main thread, whose context is then current.
            var testContext = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(mainThread);
            engine.Init();
            SynchronizationContext.SetSynchronizationContext(testContext);
            Player.RunFrame();
            return behaviour;
        }

        /// <summary>
        /// The program's NativeEngineFactory, with the licence config left out of its config sets.
        /// </summary>
        class EngineFactoryWithoutLicence : IEngineFactory
        {
            readonly NativeEngineFactory mFactory = new NativeEngineFactory();

            public IEngineConfigSet CreateEngineConfig(VuforiaConfiguration configuration, FusionProviderOption option)
                => new ConfigSetWithoutLicence(mFactory.CreateEngineConfig(configuration, option));

            public IEngineConfigSet CreateEngineConfig(VuforiaConfiguration configuration, string recordingPath)
                => new ConfigSetWithoutLicence(mFactory.CreateEngineConfig(configuration, recordingPath));

            public IEngineConfigSet CreateEngineConfig(VuforiaConfiguration configuration, string driverName, IntPtr userData)
                => new ConfigSetWithoutLicence(mFactory.CreateEngineConfig(configuration, driverName, userData));

            public IVuEngine CreateEngine(IEngineConfigSet configSet, out int errorCode)
                => mFactory.CreateEngine(configSet, out errorCode);
        }

        class ConfigSetWithoutLicence : IEngineConfigSet
        {
            readonly IEngineConfigSet mProgramSet;
            readonly VuEngineConfigSet mConfigSet = VuEngineConfigSet.Create();

            public IVuEngineConfigSet EngineConfigSet => mConfigSet;

            public ConfigSetWithoutLicence(IEngineConfigSet programSet)
            {
                mProgramSet = programSet;
                foreach (var config in programSet.EngineConfigSet.Configs)
                {
                    switch (config)
                    {
                        case VuDriverConfig driver: mConfigSet.AddDriverConfig(driver); break;
                        case VuFusionProviderConfig fusion: mConfigSet.AddFusionProviderConfig(fusion); break;
                        case VuDeviceCalibrationConfig calibration: mConfigSet.AddDeviceCalibrationConfig(calibration); break;
                        case VuInternalConfig internalConfig: mConfigSet.AddInternalConfig(internalConfig); break;
                        case VuSoftwareContextConfig context: mConfigSet.AddSoftwareContextConfig(context); break;
                    }
                }
            }

            public void Dispose()
            {
                mConfigSet.Dispose();
                mProgramSet.Dispose();
            }
        }
    }
}
