using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

namespace Vuforia.Tests
{
    /// <summary>
    /// Job 32: the camera permission asked for before the engine is created, on Android and iOS.
    /// </summary>
    public class PermissionTests
    {
        [Theory]
        [InlineData(RuntimePlatform.Android)]
        [InlineData(RuntimePlatform.IPhonePlayer)]
        public void DeniedCameraPermissionIsLoggedAndInitContinues(RuntimePlatform platform)
        {
            var log = BehindTheChecks.StartPlayer();
            Player.Platform = platform;
            Player.SetPermission(UnityEngine.Android.Permission.Camera, false);
            Player.SetPermission(UserAuthorization.WebCam, false);
            var engine = BehindTheChecks.CreateDependencies();
            var errors = new List<VuforiaInitError>();
            VuforiaApplication.Instance.OnVuforiaInitialized += errors.Add;
            Player.Start("Main", PlayModeTests.BuildARCamera);

            engine.Init();
            for (int frame = 0; frame < 4; frame++)
            {
                Player.RunFrame(0.2f);
            }

            Assert.Contains(log, line => line.Contains("Some permissions were denied."));
            Assert.Equal(new[] { VuforiaInitError.NONE }, errors);
            Assert.True(VuforiaApplication.Instance.IsRunning);
        }
    }
}
