using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

namespace Vuforia.Tests
{
    /// <summary>
    /// Job 21: session recording through a SessionRecorderBehaviour: a recording's files on the
    /// device, its UnityEvents, cleaning the storage, and the refusal in the editor's play mode.
    /// </summary>
    public class SessionRecorderTests
    {
        static SessionRecorderBehaviour StartScene(List<string> events)
        {
            SessionRecorderBehaviour recorder = null;
            BehindTheChecks.StartArScene(() =>
            {
                recorder = new GameObject("SessionRecorder").AddComponent<SessionRecorderBehaviour>();
                recorder.OnStartRecording.AddListener(error => events.Add("start " + error));
                recorder.OnStopRecording.AddListener(info => events.Add("stop " + info));
                recorder.OnStorageCleaned.AddListener(cleaned => events.Add("cleaned " + cleaned));
            });
            return recorder;
        }

        [Fact]
        public void RecordingIsSavedAndCleaned()
        {
            var log = BehindTheChecks.StartPlayer();
            var events = new List<string>();
            var recorder = StartScene(events);

            recorder.StartRecording();
            Player.RunFrame();
            string path = recorder.GetRecordingPath();
            Assert.Equal(RecordingStatus.RUNNING, recorder.GetRecordingStatus());
            Assert.True(Directory.Exists(path));

            recorder.StopRecording();
            Player.RunFrame();
            recorder.CleanStorage();

            Assert.Equal(new[] { "start NONE", "stop SUCCESS", "cleaned True" }, events);
            Assert.Contains("Log: Recording stopped. Recording saved at path: " + path, log);
            Assert.False(Directory.Exists(path));
        }

        [Fact]
        public void RecordingIsRefusedInTheEditorPlayMode()
        {
            BehindTheChecks.StartPlayer();
            // The editor's play mode, in its default webcam mode, with a webcam connected.
            Player.IsEditor = true;
            Player.AddWebCamDevice("Webcam");
            var events = new List<string>();
            var recorder = StartScene(events);
            // Webcam play mode starts the engine on the webcam's first image.
            Player.PushWebCamImage("Webcam", 4, 2, new Color32[8]);
            Player.RunFrame();
            Assert.True(VuforiaApplication.Instance.IsRunning);

            recorder.StartRecording();
            Player.RunFrame();

            Assert.Equal(new[] { "start UNITY_PLAYMODE_NOT_SUPPORTED" }, events);
            Assert.Equal(RecordingStatus.INITIALIZED, recorder.GetRecordingStatus());
            Assert.Null(recorder.GetRecordingPath());
        }
    }
}
