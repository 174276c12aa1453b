using System;
using System.IO;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

namespace Vuforia.Tests
{
    /// <summary>
    /// Job 8: a model target from a device database, set up in the editor, with its 2D guide view
    /// (placed by a guide-view camera), hidden once the target is found, and the
    /// reco-while-extended-tracked setting. Driven in the simulator, which finds the target.
    /// </summary>
    public class ModelTargetTests
    {
        internal static readonly string Database = Path.Combine(AppContext.BaseDirectory, "Data", "Trackables.txt");

        [Fact]
        public void GuideViewShowsUntilTheModelTargetIsFound()
        {
            BehindTheChecks.StartPlayer();
            Player.IsEditor = true;
            PlayModeTests.SetPlayMode(PlayModeType.SIMULATOR);
            ModelTargetBehaviour target = null;
            var guideImage = new Texture2D(4, 2, TextureFormat.RGBA32, false);
            var vuforia = BehindTheChecks.StartArScene(() =>
            {
                // Beyond the simulator's detection distance of the AR camera at the origin.
                target = new GameObject("Engine Target").AddComponent<ModelTargetBehaviour>();
                target.transform.position = new Vector3(0f, 0f, 10f);
                AreaTargetTests.SetSerialized(target, "mDataSetPath", Database);
                AreaTargetTests.SetSerialized(target, "mTrackableName", "Engine");
                AreaTargetTests.SetSerialized(target, "mInitializedInEditor", true);
                target.m2DGuideViewImage = guideImage;
                var viewCamera = new GameObject("Guide Camera");
                viewCamera.AddComponent<Camera>();
                viewCamera.AddComponent<GuideViewCameraBehaviour>();
                viewCamera.transform.SetParent(target.transform, false);
                viewCamera.transform.localPosition = new Vector3(0f, 0f, -1f);
            });
            Player.RunFrame();
            Player.RunFrame();

            Assert.Equal(new Vector3(0.4f, 0.3f, 0.2f), target.GetSize());
            Assert.Equal("Front", target.GetGuideView(target.GetActiveGuideViewIndex()).Name);
            Assert.True((Vector3)target.GetGuideView(0).Pose.GetColumn(3) == new Vector3(0f, 0f, 1f));
            Assert.False(target.GetComponentInChildren<Camera>(true).enabled);
            var guide = vuforia.GetComponentInChildren<GuideView2DBehaviour>().GetComponent<Renderer>();
            Assert.Same(guideImage, guide.material.mainTexture);
            Assert.True(guide.enabled);

            vuforia.transform.position = new Vector3(0f, 0f, 8f);
            Player.RunFrame();
            Player.RunFrame();

            Assert.Equal(Status.TRACKED, target.TargetStatus.Status);
            Assert.False(guide.enabled);
            Assert.True(vuforia.SetModelTargetRecoWhileExtendedTracked(true));
        }
    }
}
