using System.Linq;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

namespace Vuforia.Tests
{
    /// <summary>
    /// Job 23: the video background, a "VideoBackground" GameObject under the AR camera while the
    /// engine runs, whose texture follows the camera's video mode (OnVideoBackgroundChanged).
    /// </summary>
    public class VideoBackgroundTests
    {
        [Fact]
        public void VideoBackgroundFollowsTheVideoModeUntilStopped()
        {
            BehindTheChecks.StartPlayer();
            var behaviour = BehindTheChecks.StartArScene();

            VideoBackground videoBackground = behaviour.VideoBackground;
            var background = behaviour.transform.Cast<Transform>().Single(child => child.name == "VideoBackground");
            Assert.NotNull(background.GetComponent<MeshRenderer>().material);
            Assert.Equal(1280, videoBackground.VideoBackgroundTexture.width);

            var firstTexture = videoBackground.VideoBackgroundTexture;
            var changes = 0;
            videoBackground.OnVideoBackgroundChanged += () => changes++;
            Assert.True(behaviour.CameraDevice.SetActiveVideoMode(CameraMode.MODE_OPTIMIZE_QUALITY));
            Assert.Equal(1, changes);
            // The texture of the old video mode is released, not left behind.
            Assert.True(firstTexture == null);
            Assert.Equal(1920, videoBackground.VideoBackgroundTexture.width);
            Assert.Equal(1080, videoBackground.VideoBackgroundTexture.height);

            videoBackground.StopVideoBackgroundRendering();
            Player.RunFrame();
            Assert.True(background == null);
        }

        [Fact]
        public void VideoModeChangedWhilePausedReachesTheBackgroundOnResume()
        {
            BehindTheChecks.StartPlayer();
            var behaviour = BehindTheChecks.StartArScene();
            behaviour.enabled = false;
            Assert.True(behaviour.CameraDevice.SetActiveVideoMode(CameraMode.MODE_OPTIMIZE_QUALITY));
            behaviour.enabled = true;
            Player.RunFrame();
            Assert.Equal(1920, behaviour.VideoBackground.VideoBackgroundTexture.width);
        }

        [Fact]
        public void VideoBackgroundStoppedWhilePausedIsReleased()
        {
            BehindTheChecks.StartPlayer();
            var behaviour = BehindTheChecks.StartArScene();
            var background = behaviour.transform.Cast<Transform>().Single(child => child.name == "VideoBackground");
            var texture = behaviour.VideoBackground.VideoBackgroundTexture;

            behaviour.enabled = false;
            behaviour.VideoBackground.StopVideoBackgroundRendering();
            Player.RunFrame();
            Assert.True(background == null);
            Assert.True(texture == null);
        }
    }
}
