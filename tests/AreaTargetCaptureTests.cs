/*
 * Tests run an AreaTargetCaptureBehaviour through scanning, stopping and generation. Each event it
 * raises is recorded in mEvents as a short string, so a whole sequence can be compared in order.
 * Each test gets its own persistent data folder under the temp path. StartScene gives this folder
 * to the player before the scene starts, and Dispose deletes it afterwards. StartScene also keeps
 * the player log in mLog, so a test can check that nothing threw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.UI;
using Vuforia.Internal;
using Xunit;

namespace Vuforia.Tests
{
    /// <summary>
    /// Job 19: area target capture through an AreaTargetCaptureBehaviour: scan, stop, generate
    /// under Application.persistentDataPath, with progress, remaining time and completion events.
    /// </summary>
    public class AreaTargetCaptureTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own GUID-named folder
        /// and no files are shared between tests.
        /// </summary>
        readonly string mPersistentDataPath = Path.Combine(Path.GetTempPath(), "capture-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Entries look like "started X", "stopped X", "generating", "error X", "N%", "Ns" and
        /// "completed X", in the order the events were raised.
        /// </summary>
        readonly List<string> mEvents = new List<string>();

        public void Dispose()
        {
            // The folder exists only if something wrote to it, so a test that never generates
            // leaves nothing to delete.
            if (Directory.Exists(mPersistentDataPath))
            {
                Directory.Delete(mPersistentDataPath, true);
            }
        }

        /// <summary>
        /// Assigned by StartScene and read by tests that look for logged exceptions.
        /// </summary>
        List<string> mLog;

        AreaTargetCaptureBehaviour StartScene(string clientId, string clientSecret, string targetName)
        {
            mLog = BehindTheChecks.StartPlayer();
            // The path is set after the player starts and before the scene does, so the capture
            // writes under this test's folder.
            Player.PersistentDataPath = mPersistentDataPath;
            AreaTargetCaptureBehaviour capture = null;
            // Credentials, target name and every listener are set in the build callback, so they
            // are all in place before the capture can raise its first event.
            BehindTheChecks.StartArScene(() =>
            {
                capture = new GameObject("Capture").AddComponent<AreaTargetCaptureBehaviour>();
                capture.ClientId = clientId;
                capture.ClientSecret = clientSecret;
                capture.TargetName = targetName;
                capture.OnCaptureStarted.AddListener(status => mEvents.Add("started " + status));
                capture.OnCaptureStopped.AddListener(status => mEvents.Add("stopped " + status));
                capture.OnGenerationStarted.AddListener(() => mEvents.Add("generating"));
                capture.OnGenerationError.AddListener(error => mEvents.Add("error " + error));
                capture.OnGenerationProgressUpdated.AddListener(percent => mEvents.Add(percent + "%"));
                capture.OnGenerationRemainingTimeUpdated.AddListener(seconds => mEvents.Add(seconds + "s"));
                capture.OnGenerationCompleted.AddListener((status, info) => mEvents.Add("completed " + info));
            });
            return capture;
        }

        [Fact]
        public void ScannedAreaIsGeneratedIntoPersistentData()
        {
            var capture = StartScene("client", "secret", "Room");

            capture.StartCapture();
            Player.RunFrame();
            capture.StopCapture();
            // Called with no argument, generation uses TargetName. Five frames are enough for
            // progress to report 50% then 100% and for generation to complete.
            capture.GenerateTarget();
            for (int frame = 0; frame < 5; frame++)
            {
                Player.RunFrame();
            }

            Assert.Equal(new[] { "started CAPTURING", "stopped STOPPED", "generating", "50%", "1s", "100%", "0s",
                "completed GENERATION_SUCCESS" }, mEvents);
            // Only the "Room-" prefix, taken from TargetName, is fixed. The rest of the name is
            // not checked.
            Assert.StartsWith("Room-", capture.FileName);
            // The database is stored at AreaTargetData/<FileName>/<FileName>.txt under persistent
            // data.
            string database = Path.Combine(mPersistentDataPath, "AreaTargetData", capture.FileName, capture.FileName + ".txt");
            Assert.Equal("AreaTarget " + capture.FileName + " 0 0 0", File.ReadAllText(database).Trim());
            // A successful capture is released; a new one can be made.
            capture.StartCapture();
            // The new capture reports CAPTURING straight away, without a frame being run.
            Assert.Equal(AreaTargetCaptureStatus.CAPTURING, capture.Status);
        }

        [Fact]
        public void GenerationIsRefusedWithoutCredentialsLeavingNoFolder()
        {
            var capture = StartScene("client", "", "Room");
            capture.StartCapture();
            capture.StopCapture();

            capture.GenerateTarget("Room");
            Player.RunFrame();

            // After the stop event, the error is the only event. No "generating" or progress entry
            // appears, so generation never began.
            Assert.Equal(new[] { "started CAPTURING", "stopped STOPPED", "error MISSING_AUTHENTICATION" }, mEvents);
            Assert.Equal(AreaTargetCaptureStatus.STOPPED, capture.Status);
            // GetDirectories throws if AreaTargetData is missing, so this also requires the parent
            // folder to exist while it holds no target folder.
            Assert.Empty(Directory.GetDirectories(Path.Combine(mPersistentDataPath, "AreaTargetData")));
        }

        [Fact]
        public void DefaultUIAcceptsOnlyValidTargetNames()
        {
            // TargetName is left null, so the name has to come from the UI window.
            var capture = StartScene("client", "secret", null);
            capture.StartCapture();
            capture.StopCapture();
            // The default UI's target name window, as its prefab wires it.
            var canvasObject = new GameObject("AreaTargetCaptureCanvas");
            // The canvas is inactive while its references are assigned and is activated
            // afterwards, so anything it does on activation sees every field set.
            canvasObject.SetActive(false);
            var canvas = canvasObject.AddComponent<AreaTargetCaptureOverlayCanvas>();
            canvas.CaptureBehaviour = capture;
            canvas.TargetNameField = new GameObject("TargetName").AddComponent<InputField>();
            canvas.StartFromTargetNameWindow = new GameObject("Start").AddComponent<Button>();
            canvas.TargetNameValidationError = new GameObject("ValidationError");
            canvasObject.SetActive(true);

            // The names fail because of a space, a non-ASCII letter and a length of 65 characters.
            // Each name is also passed as the assertion message, so a failure shows which one was
            // accepted.
            foreach (string invalidName in new[] { "Room 1", "Raum\u00e4", new string('a', 65) })
            {
                canvas.OnTargetNameChanged(invalidName);
                Assert.True(canvas.TargetNameValidationError.activeSelf, invalidName);
                Assert.False(canvas.StartFromTargetNameWindow.interactable, invalidName);
            }
            canvas.TargetNameField.text = "Room_1";
            canvas.OnTargetNameChanged(canvas.TargetNameField.text);
            Assert.False(canvas.TargetNameValidationError.activeSelf);
            Assert.True(canvas.StartFromTargetNameWindow.interactable);

            // Confirming the window starts generation under exactly the typed name: FileName is
            // "Room_1", with no "Room-" suffix added as with TargetName.
            canvas.OnTargetNameSet();
            Assert.Equal("Room_1", capture.FileName);
            Assert.Contains("generating", mEvents);
        }

        [Fact]
        public void DeinitializingVuforiaReleasesTheRunningCapture()
        {
            var capture = StartScene("client", "secret", "Room");
            capture.StartCapture();

            // Vuforia is deinitialised while capture is still running, then the capture object is
            // destroyed within the same frame. Only the start event may appear, and no log line
            // may begin with "Exception".
            VuforiaApplication.Instance.Deinit();
            UnityEngine.Object.Destroy(capture.gameObject);
            Player.RunFrame();

            Assert.Equal(new[] { "started CAPTURING" }, mEvents);
            Assert.DoesNotContain(mLog, line => line.StartsWith("Exception"));
        }
    }
}
