/*
 * Checks the engine lifecycle as seen through VuforiaApplication events. Without the developer
 * agreement, Initialize logs a refusal and leaves the application uninitialized. The program's own
 * engine gets past that check and fails at the licence check. Dependencies from
 * BehindTheChecks.CreateDependencies let a scene with a camera-backed VuforiaBehaviour run the
 * whole lifecycle: initialize, start, pause and resume by toggling the behaviour, stop on destroy,
 * then deinit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Host;
using Vuforia.Internal.Core;
using Xunit;

namespace Vuforia.Tests
{
    /// <summary>
    /// Job 1: the start as Unity makes it, the two checks in front of it, and the engine's lifecycle
    /// behind them, driven through a VuforiaBehaviour in a scene.
    /// </summary>
    public class LifecycleTests
    {
        [Fact]
        public void InitializeIsRefusedWithoutTheDeveloperAgreement()
        {
            var log = BehindTheChecks.StartPlayer();
            Player.Start("Main", () => new GameObject("ARCamera").AddComponent<VuforiaBehaviour>());

            VuforiaApplication.Instance.Initialize();

            Assert.Contains(log, line => line.Contains("The Developer Agreement has not been accepted"));
            Assert.False(VuforiaApplication.Instance.IsInitialized);
        }

        [Fact]
        public void EngineInitEndsInTheLicenceCheck()
        {
            BehindTheChecks.StartPlayer();
            var errors = new List<VuforiaInitError>();
            VuforiaApplication.Instance.OnVuforiaInitialized += errors.Add;

            // The program's own dependencies and engine factory, past the agreement check only.
            CoreDependencies.Instance.Engine.Init();

            Assert.Equal(new[] { VuforiaInitError.LICENSE_CONFIG_INVALID_KEY }, errors);
            Assert.False(VuforiaApplication.Instance.IsInitialized);
        }

        [Fact]
        public void SceneRunsThroughTheEngineLifecycle()
        {
            BehindTheChecks.StartPlayer();
            var engine = BehindTheChecks.CreateDependencies();
            var events = new List<string>();
            var application = VuforiaApplication.Instance;
            // Every handler appends a tag, so the whole order of events is compared in one
            // assertion.
            application.OnVuforiaInitialized += error => events.Add("initialized " + error);
            application.OnVuforiaStarted += () => events.Add("started");
            application.OnVuforiaPaused += paused => events.Add("paused " + paused);
            application.OnVuforiaStopped += () => events.Add("stopped");
            application.OnVuforiaDeinitialized += () => events.Add("deinitialized");
            VuforiaBehaviour behaviour = null;
            Player.Start("Main", () =>
            {
                var arCamera = new GameObject("ARCamera");
                arCamera.AddComponent<Camera>();
                behaviour = arCamera.AddComponent<VuforiaBehaviour>();
            });

            // Init comes after the scene has started; one frame then brings the engine to running.
            engine.Init();
            Player.RunFrame();
            Assert.True(application.IsRunning);
            Assert.NotNull(engine.CurrentState);

            // Disabling and then enabling gives "paused True" and "paused False" right away.
            // Destroying gives "paused True" again and "stopped" once the frame runs. Deinit then
            // adds "deinitialized".
            behaviour.enabled = false;
            behaviour.enabled = true;
            Object.Destroy(behaviour);
            Player.RunFrame();
            application.Deinit();

            Assert.Equal(new[] { "initialized NONE", "started", "paused True", "paused False", "paused True", "stopped", "deinitialized" }, events);
            Assert.False(application.IsInitialized);
        }
    }
}
