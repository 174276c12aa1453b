using System.IO;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

namespace Vuforia.Tests
{
    /// <summary>
    /// Job 29: target previews, built for the simulator's copies of the targets, and the editor's
    /// "EditorPreview*" children stripped at runtime.
    /// </summary>
    public class PreviewTests
    {
        [Fact]
        public void SimulatorBuildsAPreviewOfTheImageTarget()
        {
            BehindTheChecks.StartPlayer();
            Player.IsEditor = true;
            PlayModeTests.SetPlayMode(PlayModeType.SIMULATOR);
            var target = BehindTheChecks.StartArScene().ObserverFactory.CreateImageTarget(
                Path.Combine(System.AppContext.BaseDirectory, "Data", "Tracking.txt"), "Poster");
            Player.RunFrame();

            var copy = GameObject.Find("Poster (simulated)");
            var preview = copy.GetComponent<ImageTargetPreview>();
            Assert.NotNull(preview);
            // A quad of the target's size (0.4 x 0.3) under the hidden root; its material and
            // texture come from the editor's resource loader, which a player has not.
            var mesh = copy.GetComponentInChildren<MeshFilter>(true).sharedMesh;
            Assert.Equal(new Vector3(0.4f, 0f, 0.3f), mesh.bounds.size);
        }

        [Fact]
        public void CylinderTargetRepresentationHasAMeshOfItsOwn()
        {
            BehindTheChecks.StartPlayer();
            Player.IsEditor = true;
            PlayModeTests.SetPlayMode(PlayModeType.SIMULATOR);
            BehindTheChecks.StartArScene().ObserverFactory.CreateCylinderTarget(
                Path.Combine(System.AppContext.BaseDirectory, "Data", "Tracking.txt"), "Mug");
            Player.RunFrame();
            var preview = GameObject.Find("Mug (simulated)").GetComponent<CylinderTargetPreview>();
            var previewMesh = preview.GetComponentInChildren<MeshFilter>(true).sharedMesh;

            preview.CreateTargetRepresentation();

            var representation = GameObject.Find("Mug Target Representation").GetComponent<MeshFilter>().sharedMesh;
            Assert.NotSame(previewMesh, representation);
            Assert.Equal(previewMesh.bounds.size, representation.bounds.size);
        }

        [Fact]
        public void EditorPreviewChildrenAreStrippedAtRuntime()
        {
            BehindTheChecks.StartPlayer();
            BehindTheChecks.CreateDependencies();
            GameObject target = null;
            Player.Start("Main", () =>
            {
                target = new GameObject("Model Target");
                new GameObject("EditorPreview Model").transform.SetParent(target.transform);
                new GameObject("Content").transform.SetParent(target.transform);
                target.AddComponent<PreviewModelTurnOffBehaviour>();
            });
            Player.RunFrame();

            Assert.Equal(1, target.transform.childCount);
            Assert.Equal("Content", target.transform.GetChild(0).name);
            Assert.Null(GameObject.Find("EditorPreview Model"));
        }
    }
}
