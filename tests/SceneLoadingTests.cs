using System.Reflection;
using UnityEngine;
using UnityEngine.Host;
using Vuforia.Internal.Simulator;
using Xunit;

namespace Vuforia.Tests
{
    /// <summary>
    /// Job 33: a scene load that needs another external camera re-initialises the engine and
    /// attaches VuforiaBehaviour to the new scene's main camera.
    /// </summary>
    public class SceneLoadingTests
    {
        [Fact]
        public void SceneNeedingAnotherCameraReinitialisesOnItsMainCamera()
        {
            BehindTheChecks.StartPlayer();
            Player.IsEditor = true;
            var configuration = PlayModeTests.SetPlayMode(PlayModeType.SIMULATOR);
            var engine = BehindTheChecks.CreateDependencies();
            Player.Start("Main", PlayModeTests.BuildARCamera);
            engine.Init();
            Player.RunFrame();
            Assert.IsType<SimulatorCamera>(engine.ExternalCamera);

            // The play mode switched to the webcam, then a scene with target content but no
            // VuforiaBehaviour is loaded.
            typeof(VuforiaConfiguration.PlayModeConfiguration).GetField("mPlayModeType", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(configuration.PlayMode, PlayModeType.WEBCAM);
            Player.AddWebCamDevice("Desk Cam");
            Player.PushWebCamImage("Desk Cam", 2, 2, new Color32[4]);
            Camera mainCamera = null;
            Player.LoadScene("Second", () =>
            {
                mainCamera = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
                new GameObject("Poster").AddComponent<ImageTargetBehaviour>();
            });
            Player.RunFrame();
            Player.RunFrame();

            Assert.IsType<WebCam>(engine.ExternalCamera);
            Assert.Same(VuforiaBehaviour.Instance, mainCamera.GetComponent<VuforiaBehaviour>());
            Assert.True(VuforiaApplication.Instance.IsRunning);
        }
    }
}
