using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.Host;
using Vuforia.Internal.Core;
using Vuforia.Internal.NativeBridge;
using Xunit;

namespace Vuforia.Tests
{
    /// <summary>
    /// Jobs 24, 25 and 26: the editor's play mode fed by a webcam, by a recorded sequence through
    /// the file driver, and by the simulator's fly-through camera.
    /// </summary>
    public class PlayModeTests
    {
        [Fact]
        public void WebcamPlayModeStartsTheEngineOnTheWebcamsFirstImage()
        {
            BehindTheChecks.StartPlayer();
            Player.IsEditor = true; // WEBCAM is the default play mode type
            Player.AddWebCamDevice("Desk Cam");
            var engine = BehindTheChecks.CreateDependencies();
            Player.Start("Main", BuildARCamera);

            engine.Init();
            Player.RunFrame();
            Assert.False(VuforiaApplication.Instance.IsInitialized);
            SynchronizationContext startedOn = null;
            VuforiaApplication.Instance.OnVuforiaStarted += () => startedOn = SynchronizationContext.Current;

            Player.PushWebCamImage("Desk Cam", 4, 2, new Color32[8]);
            Player.RunFrame();
            Player.RunFrame();

            Assert.True(VuforiaApplication.Instance.IsRunning);
            // Started from the webcam's coroutine, which runs with the main thread's context.
            Assert.Same(UnityEngine.Object.FindObjectOfType<UnityLifeCycleListener>().UnitySynchronizationContext, startedOn);
            Assert.NotNull(startedOn);
            Assert.IsType<WebCam>(engine.ExternalCamera);
            Assert.True(((WebCam)engine.ExternalCamera).IsPlaying);
            Assert.True(Application.runInBackground);
        }

        [Fact]
        public void RecordingPlayModePlaysTheRecordingsFramesThroughTheFileDriver()
        {
            BehindTheChecks.StartPlayer();
            Player.IsEditor = true;
            string folder = Path.Combine(AppContext.BaseDirectory, "Data", "Recording");
            // The path as set in the editor: the XML file, relative to the working directory.
            string sequencePath = Path.GetRelativePath(Directory.GetCurrentDirectory(),
                Path.Combine(folder, "FileDriverRecording.xml"));
            var configuration = SetPlayMode(PlayModeType.RECORDING, sequencePath);
            var engine = BehindTheChecks.CreateDependencies();
            Player.Start("Main", BuildARCamera);
            engine.Init(configuration.PlayMode.SequencePath);
            Player.RunFrame();
            Assert.True(VuforiaApplication.Instance.IsRunning);

            // Two frames of 2x1 pixels, one per frame, then the last stays: red and green, then blue and white.
            var camera = VuforiaBehaviour.Instance.CameraDevice;
            Assert.Equal(new byte[] { 255, 0, 0, 255, 0, 255, 0, 255 }, camera.GetCameraImage(PixelFormat.RGBA8888).Pixels);
            Player.RunFrame();
            Assert.Equal(new byte[] { 0, 0, 255, 255, 255, 255, 255, 255 }, camera.GetCameraImage(PixelFormat.RGBA8888).Pixels);
            Player.RunFrame();
            Assert.Equal(new byte[] { 0, 0, 255, 255, 255, 255, 255, 255 }, camera.GetCameraImage(PixelFormat.RGBA8888).Pixels);

            using (var configSet = new NativeEngineFactory().CreateEngineConfig(configuration, sequencePath))
            {
                Assert.Equal(VuBool.TRUE, configSet.EngineConfigSet.Configs.OfType<VuInternalConfig>().Single().enableAreaTargetWithVISLAM);
            }
        }

        [Fact]
        public void RecordingPathsWithoutARecordingAreRefused()
        {
            string folder = CreateRecording();
            try
            {
                File.Delete(Path.Combine(folder, "FileDriverRecording.xml"));
                File.WriteAllText(Path.Combine(folder, "notes.txt"), "");
                foreach (var path in new[] { "", folder, Path.Combine(folder, "missing.mp4"), Path.Combine(folder, "notes.txt") })
                {
                    Assert.Throws<PosixPath.InvalidPathException>(() => NativeEngineConfigSet.SanitizeRecordingPath(path));
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void SimulatorCameraFliesWithTheKeysAndTurnsWithTheRightMouseButton()
        {
            BehindTheChecks.StartPlayer();
            Player.IsEditor = true;
            SetPlayMode(PlayModeType.SIMULATOR);
            var arCamera = BehindTheChecks.StartArScene().transform;
            Assert.Equal(Vector3.zero, arCamera.position);

            // W with left shift: 2 units/s (the default speed), doubled, for half a second.
            Player.SetKey(KeyCode.W, true);
            Player.SetKey(KeyCode.LeftShift, true);
            Player.RunFrame(0.5f);
            Player.SetKey(KeyCode.W, false);
            Player.SetKey(KeyCode.LeftShift, false);
            Assert.True(Vector3.Distance(new Vector3(0f, 0f, 2f), arCamera.position) < 1e-4f);

            // The right mouse button held, the mouse moved 30 along x: 3 degrees per unit of yaw.
            Player.SetMouseButton(1, true);
            Player.SetAxis("Mouse X", 30f);
            Player.RunFrame();
            Player.SetMouseButton(1, false);
            Player.SetKey(KeyCode.W, true);
            Player.RunFrame(0.5f);
            Assert.True(Vector3.Distance(new Vector3(1f, 0f, 2f), arCamera.position) < 1e-4f);
        }

        /// <summary>
        /// The AR camera of the scene: a Camera with a VuforiaBehaviour.
        /// </summary>
        internal static void BuildARCamera()
        {
            var arCamera = new GameObject("ARCamera");
            arCamera.AddComponent<Camera>();
            arCamera.AddComponent<VuforiaBehaviour>();
        }

        /// <summary>
        /// The configuration asset the player loads from Resources, with the play mode set as in
        /// the editor's inspector.
        /// </summary>
        internal static VuforiaConfiguration SetPlayMode(PlayModeType type, string sequencePath = "")
        {
            var configuration = ScriptableObject.CreateInstance<VuforiaConfiguration>();
            const BindingFlags fields = BindingFlags.Instance | BindingFlags.NonPublic;
            typeof(VuforiaConfiguration.PlayModeConfiguration).GetField("mPlayModeType", fields).SetValue(configuration.PlayMode, type);
            typeof(VuforiaConfiguration.PlayModeConfiguration).GetField("mSequencePath", fields).SetValue(configuration.PlayMode, sequencePath);
            Player.AddResource("VuforiaConfiguration", configuration);
            return configuration;
        }

        static string CreateRecording()
        {
            string folder = Path.Combine(Path.GetTempPath(), "recording-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "FileDriverRecording.xml"), "<FileDriverRecording/>");
            return folder;
        }
    }
}
