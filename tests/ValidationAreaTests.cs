using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Host;
using Vuforia.Internal.Core;
using Vuforia.Internal.Observers;
using Xunit;

namespace Vuforia.Tests
{
    /// <summary>
    /// Job 18: validation areas, a ValidationAreaBehaviour made from its template image with its
    /// validation info, and the capture and upload of validation data.
    /// </summary>
    public class ValidationAreaTests : IDisposable
    {
        readonly string mFolder = Path.Combine(Path.GetTempPath(), "validation-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(mFolder))
            {
                Directory.Delete(mFolder, true);
            }
        }

        /// <summary>
        /// A validation area as the editor serializes it: name, template image and label.
        /// </summary>
        static ValidationAreaBehaviour CreateValidationArea(string name)
        {
            var area = new GameObject(name).AddComponent<ValidationAreaBehaviour>();
            foreach (var (field, value) in new (string, object)[] { ("mInitializedInEditor", true), ("mTrackableName", name),
                ("mTemplateImage", new Texture2D(4, 4, TextureFormat.RGB24, false)), ("mTemplateLabel", "Front") })
            {
                Type type = area.GetType();
                while (type.GetField(field, BindingFlags.NonPublic | BindingFlags.Instance) == null)
                {
                    type = type.BaseType;
                }
                type.GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(area, value);
            }
            return area;
        }

        [Fact]
        public void ValidationAreaReportsInfoAndItsCaptureIsUploaded()
        {
            BehindTheChecks.StartPlayer();
            ValidationAreaBehaviour area = null;
            BehindTheChecks.StartArScene(() => area = CreateValidationArea("Desk"));
            var infos = new List<ValidationInfo>();
            area.OnValidationInfoUpdateReceived += (behaviour, info) => infos.Add(info);
            Player.RunFrame();
            Player.RunFrame();

            Assert.Equal("Desk", area.TargetName);
            Assert.Equal(2, infos.Count);
            // The stand-in sees nothing, so nothing is validated: no label, no outline.
            Assert.NotEqual(ValidationStatus.NORMAL, infos[0].ValidationStatus);
            Assert.Equal("", infos[0].Label);
            Assert.Empty(infos[0].Vertices);

            IEngine engine = CoreDependencies.Instance.Engine;
            Directory.CreateDirectory(mFolder);
            var observer = (ValidationAreaObserver)area.Observer;
            Assert.Equal(VuValidationAreaTrainingStatus.TRAINED, observer.TrainingStatus);
            string session;
            using (var capture = engine.ValidationAreaCaptureFactory.CreateValidationAreaCapture(observer, mFolder, true))
            {
                Assert.Equal(VuValidationAreaCaptureStatus.CAPTURING, capture.Status);
                session = Assert.Single(Directory.GetDirectories(mFolder));
                Assert.True(capture.Stop("Front"));
                Assert.Equal(VuValidationAreaCaptureStatus.STOPPED, capture.Status);
            }
            File.WriteAllBytes(Path.Combine(session, "sample.bin"), new byte[10]);

            Assert.Throws<Exception>(() => engine.ValidationAreaCaptureUploadFactory.CreateValidationAreaCaptureUpload(mFolder, "user", "", true));
            using (var upload = engine.ValidationAreaCaptureUploadFactory.CreateValidationAreaCaptureUpload(mFolder, "user", "secret", true))
            {
                while (upload.Status == VuValidationAreaCaptureUploadStatus.UPLOADING)
                {
                    Player.RunFrame();
                }
                Assert.Equal(VuValidationAreaCaptureUploadStatusInfo.SUCCESS, upload.StatusInfo);
                Assert.Equal(10, upload.ProgressInfo.NumBytesUploaded);
            }
        }
    }
}
