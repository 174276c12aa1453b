/*
 * Tests create area targets from a local database, from fields set as the editor would, and from
 * the cloud. They check the meshes, observers and position priors that result. Editor setup is
 * imitated by SetSerialized, which writes non-public fields by reflection. It is called inside the
 * StartArScene callback so the fields are set before the scene starts. SetSerialized and
 * StartCloudAreaTarget are internal, and SetSerialized is also used by other test classes.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Host;
using Vuforia.Internal.Observers;
using Xunit;

namespace Vuforia.Tests
{
    /// <summary>
    /// Jobs 11 and 12: area targets from a local database (occlusion/collision mesh, external
    /// position priors) and from the cloud.
    /// </summary>
    public class AreaTargetTests
    {
        [Fact]
        public void AreaTargetWithOcclusionAndCollisionTakesPositionPriors()
        {
            BehindTheChecks.StartPlayer();
            var vuforia = BehindTheChecks.StartArScene();
            // The glTF occlusion mesh is read from the Data folder beside the test binaries.
            string occlusion = Path.Combine(AppContext.BaseDirectory, "Data", "triangle.gltf");

            // The flag arguments are not named here. The assertions show the result gets a
            // RuntimeMeshRenderingBehaviour and an observer that requires external positions.
            var target = vuforia.ObserverFactory.CreateAreaTarget(ModelTargetTests.Database, "Office", true, true, occlusion, true);
            Player.RunFrame();

            Assert.Equal("Office", target.TargetName);
            Assert.NotNull(target.GetComponent<RuntimeMeshRenderingBehaviour>());
            var observer = (AreaTargetObserver)target.Observer;
            Assert.True(observer.RequiresExternalPositions);
            // Both 2D and 3D priors are accepted while the target is active and the accuracy
            // values are positive.
            Assert.True(observer.SetExternal2DPosition(new Vector2(1, 2), 0.5f));
            Assert.True(observer.SetExternal3DPosition(new Vector3(1, 0, 2), 0.5f, 0.2f));
            // The 8x3x6 box comes from the Office entry in the shared test database.
            Assert.Equal(new Vector3(8, 3, 6), observer.GetBoundingBox().size);
        }

        [Fact]
        public void PositionPriorsAreRefusedForAnInactiveTargetOrWithoutAccuracy()
        {
            var log = BehindTheChecks.StartPlayer();
            var vuforia = BehindTheChecks.StartArScene();
            var target = vuforia.ObserverFactory.CreateAreaTarget(ModelTargetTests.Database, "Office", true);
            var observer = (AreaTargetObserver)target.Observer;

            // A zero third argument refuses the prior while the target is still enabled.
            Assert.False(observer.SetExternal3DPosition(Vector3.zero, 0.5f, 0f));
            target.enabled = false;
            Assert.False(observer.SetExternal2DPosition(Vector2.zero, 0.5f));

            // Each refusal logs one error line, so exactly two are expected, one for each call.
            Assert.Equal(2, log.FindAll(line => line.StartsWith("Error: Failed to set external position")).Count);
        }

        [Fact]
        public void EditorAreaTargetTakesTheOcclusionMeshBesideItsDatabaseOrNone()
        {
            string folder = Path.Combine(Path.GetTempPath(), "area-" + Guid.NewGuid().ToString("N"));
            // A unique temp folder holds a copy of the database with an empty occlusion file
            // beside it, named after the database with an "_occlusion.3dt" suffix.
            Directory.CreateDirectory(folder);
            File.Copy(ModelTargetTests.Database, Path.Combine(folder, "Trackables.txt"));
            File.WriteAllText(Path.Combine(folder, "Trackables_occlusion.3dt"), "");
            try
            {
                // Set up in the editor with no occlusion path, so the app resource storage type.
                foreach (string database in new[] { Path.Combine(folder, "Trackables.txt"), ModelTargetTests.Database })
                {
                    // The player is started again for each database, so each pass begins from a
                    // fresh log and scene.
                    var log = BehindTheChecks.StartPlayer();
                    AreaTargetBehaviour target = null;
                    BehindTheChecks.StartArScene(() =>
                    {
                        target = new GameObject("Office").AddComponent<AreaTargetBehaviour>();
                        SetSerialized(target, "mDataSetPath", database);
                        SetSerialized(target, "mTrackableName", "Office");
                        SetSerialized(target, "mInitializedInEditor", true);
                        target.RuntimeCollider = true;
                    });
                    Player.RunFrame();

                    // The null-conditional turns a missing RuntimeMeshBehaviour into null, which
                    // IsType rejects, instead of throwing a NullReferenceException.
                    Assert.IsType<MeshObserver>(target.GetComponent<RuntimeMeshBehaviour>()?.Observer);
                    Assert.DoesNotContain(log, line => line.StartsWith("Exception"));
                }
            }
            finally
            {
                // The folder is deleted in finally, so a failed assertion still cleans it up.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void CloudAreaTargetIsStreamedOnStartWithItsCredentials()
        {
            BehindTheChecks.StartPlayer();
            var hall = StartCloudAreaTarget("secret");

            Assert.Equal("hall-42", hall.TargetName);
            // Right after the start frame, the target has a name and a mesh renderer but reports
            // NO_POSE.
            Assert.Equal(Status.NO_POSE, hall.TargetStatus.Status);
            Assert.NotNull(hall.GetComponent<RuntimeMeshRenderingBehaviour>());
        }

        [Fact]
        public void CloudAreaTargetWithoutSecretIsRefused()
        {
            var log = BehindTheChecks.StartPlayer();
            var hall = StartCloudAreaTarget("");

            // When the secret is empty, no observer is created and the failure appears only in the
            // log.
            Assert.Null(hall.Observer);
            Assert.Contains(log, line => line.Contains("Failed to create AreaTargetObserver: AUTHENTICATION_FAILED"));
        }

        /// <summary>
        /// A cloud area target set up in the editor, with a runtime collider, in a started scene
        /// with what buildScene adds.
        /// </summary>
        internal static CloudAreaTargetBehaviour StartCloudAreaTarget(string clientSecret, Action buildScene = null)
        {
            // Assigned inside the callback and read after StartArScene returns, so it is set by
            // the time the method returns.
            CloudAreaTargetBehaviour target = null;
            BehindTheChecks.StartArScene(() =>
            {
                target = new GameObject("Hall").AddComponent<CloudAreaTargetBehaviour>();
                SetSerialized(target, "mClientId", "client");
                SetSerialized(target, "mClientSecret", clientSecret);
                SetSerialized(target, "mTargetId", "hall-42");
                SetSerialized(target, "mInitializedInEditor", true);
                target.RuntimeCollider = true;
                // buildScene runs after the target exists, so any objects it adds start in the
                // same scene.
                buildScene?.Invoke();
            });
            // One frame is run, so work done at start, such as streaming the target, has happened
            // before the caller checks it.
            Player.RunFrame();
            return target;
        }

        /// <summary>
        /// Sets a serialized field as the editor stores it.
        /// </summary>
        internal static void SetSerialized(object component, string field, object value)
        {
            // The loop walks up the base types because GetField with NonPublic does not return
            // private fields declared on a base class.
            for (var type = component.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic);
                if (info != null)
                {
                    info.SetValue(component, value);
                    return;
                }
            }
            // If no type in the chain declares the field, an exception is thrown carrying the
            // field's name.
            throw new ArgumentException(field);
        }
    }
}
