/*
 * Checks model targets from the Trackables database, set up as the editor would and run in
 * simulator play mode. Targets are configured through private serialized fields while the scene
 * loads, and the AR camera starts out beyond detection distance. Two frames are run after each
 * move. The tests cover the guide view pose taken from a child camera, the 2D guide view hiding
 * once its target is tracked (also with two targets tracked), and a 3D guide model prefab being
 * copied only once across repeated updates.
 */
using System;
using System.IO;
using System.Linq;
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
            // Serialized, editor-initialized targets are used in the editor together with
            // simulator mode.
            Player.IsEditor = true;
            PlayModeTests.SetPlayMode(PlayModeType.SIMULATOR);
            ModelTargetBehaviour target = null;
            var guideImage = new Texture2D(4, 2, TextureFormat.RGBA32, false);
            var vuforia = BehindTheChecks.StartArScene(() =>
            {
                // Beyond the simulator's detection distance of the AR camera at the origin.
                target = new GameObject("Engine Target").AddComponent<ModelTargetBehaviour>();
                target.transform.position = new Vector3(0f, 0f, 10f);
                // Private serialized fields are set through AreaTargetTests.SetSerialized, as the
                // editor would set them.
                AreaTargetTests.SetSerialized(target, "mDataSetPath", Database);
                AreaTargetTests.SetSerialized(target, "mTrackableName", "Engine");
                AreaTargetTests.SetSerialized(target, "mInitializedInEditor", true);
                target.m2DGuideViewImage = guideImage;
                var viewCamera = new GameObject("Guide Camera");
                viewCamera.AddComponent<Camera>();
                viewCamera.AddComponent<GuideViewCameraBehaviour>();
                viewCamera.transform.SetParent(target.transform, false);
                // The guide camera sits one unit behind the target on z. Its first guide view is
                // expected to hold translation (0, 0, 1), and the camera itself is expected to be
                // disabled once the scene runs.
                viewCamera.transform.localPosition = new Vector3(0f, 0f, -1f);
            });
            Player.RunFrame();
            Player.RunFrame();

            Assert.Equal(new Vector3(0.4f, 0.3f, 0.2f), target.GetSize());
            Assert.Equal("Front", target.GetGuideView(target.GetActiveGuideViewIndex()).Name);
            // Column 3 of the pose matrix holds its translation.
            Assert.True((Vector3)target.GetGuideView(0).Pose.GetColumn(3) == new Vector3(0f, 0f, 1f));
            Assert.False(target.GetComponentInChildren<Camera>(true).enabled);
            var guide = vuforia.GetComponentInChildren<GuideView2DBehaviour>().GetComponent<Renderer>();
            // The 2D guide renderer sits under the AR camera and shows the target's own image.
            Assert.Same(guideImage, guide.material.mainTexture);
            Assert.True(guide.enabled);

            // At z 8 the AR camera is 2 units from a target at z 10, near enough for the simulator
            // to find it; once tracked, the guide renderer is expected to be off.
            vuforia.transform.position = new Vector3(0f, 0f, 8f);
            Player.RunFrame();
            Player.RunFrame();

            Assert.Equal(Status.TRACKED, target.TargetStatus.Status);
            Assert.False(guide.enabled);
            Assert.True(vuforia.SetModelTargetRecoWhileExtendedTracked(true));
        }

        [Fact]
        public void GuideViewStaysHiddenWhileItsTargetIsTrackedBesideAnother()
        {
            BehindTheChecks.StartPlayer();
            Player.IsEditor = true;
            PlayModeTests.SetPlayMode(PlayModeType.SIMULATOR);
            ModelTargetBehaviour first = null, second = null;
            var vuforia = BehindTheChecks.StartArScene(() =>
            {
                first = PlaceEngine(new Vector3(0f, 0f, 10f));
                // The second target sits half a unit to the side at the same depth, so both can be
                // found from one camera position.
                second = PlaceEngine(new Vector3(0.5f, 0f, 10f));
            });
            Player.RunFrame();
            vuforia.transform.position = new Vector3(0f, 0f, 8f);
            Player.RunFrame();
            Player.RunFrame();

            Assert.Equal((Status.TRACKED, Status.TRACKED), (first.TargetStatus.Status, second.TargetStatus.Status));
            // Inactive objects are included, so one guide per target is found even when hidden.
            var guides = vuforia.GetComponentsInChildren<GuideView2DBehaviour>(true);
            Assert.Equal(2, guides.Length);
            Assert.All(guides, guide => Assert.False(guide.GetComponent<Renderer>().enabled));
        }

        [Fact]
        public void PrefabGuideModelIsCopiedOnceForRepeatedViewUpdates()
        {
            BehindTheChecks.StartPlayer();
            Player.IsEditor = true;
            PlayModeTests.SetPlayMode(PlayModeType.SIMULATOR);
            // Built before any scene is loaded, as a prefab asset is.
            var prefab = new GameObject("Outline");
            ModelTargetBehaviour target = null;
            var vuforia = BehindTheChecks.StartArScene(() =>
            {
                target = PlaceEngine(new Vector3(0f, 0f, 10f));
                // The 3D display mode makes a GuideView3DBehaviour handle this target.
                AreaTargetTests.SetSerialized(target, "mGuideViewDisplayMode", ModelTargetBehaviour.GuideViewDisplayMode.GuideView3D);
                target.m3DGuideViewModel = prefab;
            });
            Player.RunFrame();
            var guide = vuforia.GetComponentInChildren<GuideView3DBehaviour>(true);
            // The same view is updated twice; the second call is expected to reuse the copy made
            // by the first.
            guide.UpdateView(target, target.GetGuideView(0));
            guide.UpdateView(target, target.GetGuideView(0));

            // Instantiate names copies with a "(Clone)" suffix, so exactly one such child is
            // expected.
            var copies = guide.GetComponentsInChildren<Transform>(true).Where(t => t.name == "Outline(Clone)");
            Assert.Single(copies);
        }

        /// <summary>
        /// A model target of the database's "Engine" with a 2D guide view image, as the editor sets
        /// it up.
        /// </summary>
        static ModelTargetBehaviour PlaceEngine(Vector3 position)
        {
            // The same setup as the first test's start hook, minus the guide camera, at a given
            // position.
            var target = new GameObject("Engine Target").AddComponent<ModelTargetBehaviour>();
            target.transform.position = position;
            AreaTargetTests.SetSerialized(target, "mDataSetPath", Database);
            AreaTargetTests.SetSerialized(target, "mTrackableName", "Engine");
            AreaTargetTests.SetSerialized(target, "mInitializedInEditor", true);
            target.m2DGuideViewImage = new Texture2D(4, 2, TextureFormat.RGBA32, false);
            return target;
        }
    }
}
