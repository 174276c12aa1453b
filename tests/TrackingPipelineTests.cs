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
    /// Jobs 2, 3 and 4: the per-frame pipeline that turns observations into target statuses and
    /// posed Transforms, the world center, and the device pose. Poses are computed only by the
    /// simulator (PlayModeType.SIMULATOR in the editor), from the targets placed in the scene.
    /// </summary>
    public class TrackingPipelineTests
    {
        internal static readonly string sDatabase = Path.Combine(System.AppContext.BaseDirectory, "Data", "Tracking.txt");

        static readonly Quaternion FacingTheCamera = Quaternion.AngleAxis(-90f, Vector3.right);

        [Fact]
        public void SimulatorPosesAPlacedTargetAndReportsItsStatus()
        {
            ImageTargetBehaviour target = null;
            StartScene(true, () => target = PlaceTarget<ImageTargetBehaviour>("Poster", new Vector3(0f, 0f, 1f), FacingTheCamera));
            var statuses = new List<Status>();
            target.OnTargetStatusChanged += (behaviour, status) => statuses.Add(status.Status);
            target.transform.position = new Vector3(5f, 5f, 5f);

            Player.RunFrame();
            Assert.Equal(new Vector3(0f, 0f, 1f), target.transform.position);
            Assert.Equal(FacingTheCamera, target.transform.rotation);

            // Turned away: the device still tracks, so the target seen before is extended tracked.
            TurnCamera(180f);
            target.enabled = false;
            Player.RunFrame();

            Assert.Equal(new[] { Status.TRACKED, Status.EXTENDED_TRACKED, Status.NO_POSE }, statuses);
        }

        [Fact]
        public void DestroyingABehaviourDisposesItsObserverAndTheOtherWayRound()
        {
            StartScene(false);
            var factory = VuforiaBehaviour.Instance.ObserverFactory;
            var image = factory.CreateImageTarget(sDatabase, "Poster");
            var cylinder = factory.CreateCylinderTarget(sDatabase, "Mug");
            var imageObserver = (AObserver)image.Observer;
            var destroyed = new List<ObserverBehaviour>();
            image.OnBehaviourDestroyed += destroyed.Add;
            Player.RunFrame();

            Object.Destroy(image.gameObject);
            cylinder.Observer.Dispose();
            Player.RunFrame();

            Assert.True(imageObserver.IsDisposed);
            Assert.Equal(new ObserverBehaviour[] { image }, destroyed);
            Assert.True(image == null && cylinder == null);
        }

        [Fact]
        public void WorldCenterNeedsATargetInSpecificTargetMode()
        {
            var log = StartScene(false);
            var vuforia = VuforiaBehaviour.Instance;
            var target = vuforia.ObserverFactory.CreateMultiTarget(sDatabase, "Box");

            vuforia.SetWorldCenter(WorldCenterMode.SPECIFIC_TARGET, null);
            Assert.Equal(WorldCenterMode.DEVICE, vuforia.WorldCenterMode);
            Assert.Contains(log, line => line.StartsWith("Error: World Center Mode \"Specific Target\" selected but no ObserverBehaviour"));

            vuforia.SetWorldCenter(WorldCenterMode.SPECIFIC_TARGET, target);
            Player.RunFrame();
            Assert.Equal(WorldCenterMode.SPECIFIC_TARGET, vuforia.WorldCenterMode);
            Assert.Same(target, vuforia.WorldCenter);
        }

        [Fact]
        public void TargetsOutOfViewAreLostWhileDeviceTrackingIsStopped()
        {
            ImageTargetBehaviour target = null;
            StartScene(true, () => target = PlaceTarget<ImageTargetBehaviour>("Poster", new Vector3(0f, 0f, 1f), FacingTheCamera));
            var device = VuforiaBehaviour.Instance.DevicePoseBehaviour;
            Player.RunFrame();
            Assert.Equal(Status.TRACKED, device.TargetStatus.Status);
            Assert.Equal(Status.TRACKED, target.TargetStatus.Status);

            device.StopTracking();
            TurnCamera(180f);
            Assert.False(device.Observer.Activated);
            Assert.Equal(Status.NO_POSE, device.TargetStatus.Status);
            Assert.Equal(Status.NO_POSE, target.TargetStatus.Status);

            device.StartTracking();
            Player.RunFrame();
            Assert.Equal(Status.TRACKED, device.TargetStatus.Status);
            Assert.True(device.ResetTracking());
        }

        /// <summary>
        /// Turns the simulator's camera about the world's up axis as the user does: the right mouse
        /// button held while the mouse moves (3 degrees per unit by default).
        /// </summary>
        static void TurnCamera(float degrees)
        {
            Player.SetMouseButton(1, true);
            Player.SetAxis("Mouse X", degrees / 3f);
            Player.RunFrame();
            Player.SetMouseButton(1, false);
            Player.SetAxis("Mouse X", 0f);
            Player.RunFrame();
        }

        /// <summary>
        /// A target set up in the editor: its serialized database and name, placed in the scene.
        /// </summary>
        internal static T PlaceTarget<T>(string targetName, Vector3 position, Quaternion rotation) where T : DataSetTrackableBehaviour
        {
            var target = new GameObject(targetName).AddComponent<T>();
            target.transform.position = position;
            target.transform.rotation = rotation;
            target.DataSetPath = sDatabase;
            SetSerializedField(target, "mTrackableName", targetName);
            SetSerializedField(target, "mInitializedInEditor", true);
            return target;
        }

        /// <summary>
        /// A scene with an AR camera at the origin looking along +z and the objects of buildScene,
        /// in a player or in the editor's simulator, the engine initialized and started by the
        /// VuforiaBehaviour. Returns the log lines.
        /// </summary>
        internal static List<string> StartScene(bool simulator, System.Action buildScene = null)
        {
            var log = BehindTheChecks.StartPlayer();
            if (simulator)
            {
                Player.IsEditor = true;
                var configuration = ScriptableObject.CreateInstance<VuforiaConfiguration>();
                SetSerializedField(configuration.PlayMode, "mPlayModeType", PlayModeType.SIMULATOR);
                Player.AddResource("VuforiaConfiguration", configuration);
            }
            IEngine engine = null;
            Player.Start("Main", () =>
            {
                // Made in play mode, where the configuration fills the simulator's preferences.
                engine = BehindTheChecks.CreateDependencies();
                var arCamera = new GameObject("ARCamera");
                arCamera.AddComponent<Camera>();
                arCamera.AddComponent<VuforiaBehaviour>();
                buildScene?.Invoke();
            });
            engine.Init();
            return log;
        }

        /// <summary>
        /// Sets a field as Unity sets it from the serialized scene or asset.
        /// </summary>
        static void SetSerializedField(object target, string name, object value)
        {
            var type = target.GetType();
            while (type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic) == null)
            {
                type = type.BaseType;
            }
            type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
