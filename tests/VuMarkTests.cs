using UnityEngine;
using UnityEngine.Host;
using Xunit;

namespace Vuforia.Tests
{
    /// <summary>
    /// Job 9: VuMarks, a template behaviour that shows each detected instance with its id and
    /// image, driven in the simulator (the stand-in engine detects no instance).
    /// </summary>
    public class VuMarkTests
    {
        [Fact]
        public void TemplateShowsTheDetectedInstanceUntilItIsLost()
        {
            BehindTheChecks.StartPlayer();
            Player.IsEditor = true;
            PlayModeTests.SetPlayMode(PlayModeType.SIMULATOR);
            var vuforia = BehindTheChecks.StartArScene();

            var template = vuforia.ObserverFactory.CreateVuMarkBehaviour(ModelTargetTests.Database, "Tag");
            // The mark lies face up at the origin, seen by the AR camera from above and behind.
            vuforia.transform.position = new Vector3(0f, 0.8f, -2f);
            Player.RunFrame();
            Player.RunFrame();

            Assert.Equal(new Vector2(0.05f, 0.05f), template.GetSize());
            Assert.Equal(Status.TRACKED, template.TargetStatus.Status);
            Assert.Equal(InstanceIdType.NUMERIC, template.InstanceId.DataType);
            Assert.Equal(0UL, template.InstanceId.NumericValue);
            Assert.NotNull(template.InstanceImage);
            Assert.Single(Object.FindObjectsOfType<VuMarkBehaviour>());

            // Without device tracking, a mark out of sight is lost: the template shows no instance.
            vuforia.DevicePoseBehaviour.enabled = false;
            vuforia.transform.position = new Vector3(0f, 0.8f, -20f);
            Player.RunFrame();
            Assert.Equal(Status.NO_POSE, template.TargetStatus.Status);
            Assert.Null(template.InstanceId);
        }
    }
}
