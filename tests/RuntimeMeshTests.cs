using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Host;
using Vuforia.Internal.Observers;
using Xunit;

namespace Vuforia.Tests
{
    /// <summary>
    /// Job 20: runtime meshes, a RuntimeMeshRenderingBehaviour bound to its source in the scene (as
    /// the editor serializes it), here the preview mesh of an area target capture.
    /// </summary>
    public class RuntimeMeshTests
    {
        [Fact]
        public void CaptureMeshIsObservedWhileTheCaptureRuns()
        {
            BehindTheChecks.StartPlayer();
            AreaTargetCaptureBehaviour capture = null;
            RuntimeMeshRenderingBehaviour rendering = null;
            BehindTheChecks.StartArScene(() =>
            {
                var captureObject = new GameObject("Capture");
                capture = captureObject.AddComponent<AreaTargetCaptureBehaviour>();
                rendering = captureObject.AddComponent<RuntimeMeshRenderingBehaviour>();
                rendering.mSourceBehaviour = capture;
                typeof(RuntimeMeshRenderingBehaviour).GetField("mInitializedInEditor", BindingFlags.NonPublic | BindingFlags.Instance)
                    .SetValue(rendering, true);
            });
            Player.RunFrame();
            var meshBehaviour = capture.GetComponent<AreaTargetCaptureRuntimeMeshBehaviour>();
            Assert.Same(capture.transform, rendering.RuntimeMeshRoot.transform.parent);
            Assert.Null(meshBehaviour.Observer);

            capture.StartCapture();
            Player.RunFrame();
            var meshObserver = Assert.IsType<MeshObserver>(meshBehaviour.Observer);
            Assert.True(meshObserver.Activated);

            capture.StopCapture();
            Player.RunFrame();
            Assert.Null(meshBehaviour.Observer);
            // The stand-in sees nothing, so no mesh block was observed.
            Assert.Equal(0, rendering.RuntimeMeshRoot.transform.childCount);
        }
    }
}
