using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.Host;
using Vuforia.Internal.Core;
using Xunit;

namespace Vuforia.Tests
{
    /// <summary>
    /// Job 30: a mesh set (a packed 3D Tiles set, "&lt;dataset&gt;_occlusion.3dt") streamed by a
    /// MeshSetBehaviour under an area target's transform, its tiles in view loaded on the thread
    /// pool and built into meshes over the frames.
    /// </summary>
    public class MeshSetTests
    {
        [Fact]
        public void MeshSetStreamsTheTileInViewIntoAMeshThatFollowsTheTarget()
        {
            string path = StartHallWithTileSet(out GameObject hall);
            string folder = Path.GetDirectoryName(path);

            try
            {
                GameObject root = MeshSetLoaderUtility.Load("Hall", path, hall.transform, true, true,
                    StorageType.ABSOLUTE, out MeshSetRenderer meshSetRenderer);
                Assert.NotNull(meshSetRenderer);
                MeshFilter tile = null;
                for (int frame = 0; frame < 2000 && tile == null; frame++)
                {
                    Player.RunFrame(0.25f);
                    Thread.Sleep(5);
                    tile = root.GetComponentsInChildren<MeshFilter>(true).FirstOrDefault(f => f.sharedMesh != null && f.sharedMesh.vertices.Length > 0);
                }

                Assert.NotNull(tile);
                Assert.Equal(3, tile.sharedMesh.vertices.Length);
                Assert.Equal(3, tile.sharedMesh.triangles.Length);
                Assert.Same(tile.sharedMesh, tile.GetComponent<MeshCollider>().sharedMesh);
                hall.transform.position = new Vector3(1f, 0f, 2f);
                Player.RunFrame();
                Assert.Equal(hall.transform.position, root.transform.position);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void TileLoadReportsOnTheMainThreadAndARefusedBuildIsRetried()
        {
            string path = StartHallWithTileSet(out GameObject hall);
            string folder = Path.GetDirectoryName(path);

            try
            {
                GameObject root = MeshSetLoaderUtility.Load("Hall", path, hall.transform, false, true,
                    StorageType.ABSOLUTE, out MeshSetRenderer meshSetRenderer);
                var tree = root.GetComponent<MeshSetBehaviour>();
                int running = VoxelTree.RunningCoroutines;
                // The tree holds as many build requests as it allows, so it refuses the tile's.
                var held = new MeshConstructionRequest[600];
                for (int i = 0; i < held.Length; i++)
                    Assert.True(tree.TryRequestLoading(out held[i]));

                // The tile's file load, started on the main thread, reports back there.
                int loadedOn = 0;
                SynchronizationContext testContext = SynchronizationContext.Current;
                SynchronizationContext.SetSynchronizationContext(UnityEngine.Object.FindObjectOfType<UnityLifeCycleListener>().UnitySynchronizationContext);
                tree.RootVoxel.LoadVoxelMeshes(() => loadedOn = Thread.CurrentThread.ManagedThreadId);
                SynchronizationContext.SetSynchronizationContext(testContext);
                for (int frame = 0; frame < 2000 && loadedOn == 0; frame++)
                {
                    Player.RunFrame(0.25f);
                    Thread.Sleep(5);
                }
                Assert.Equal(Thread.CurrentThread.ManagedThreadId, loadedOn);

                // Refused builds no longer count as running, and the tile is built once requests free up.
                for (int frame = 0; frame < 8; frame++)
                    Player.RunFrame(0.25f);
                Assert.Equal(running, VoxelTree.RunningCoroutines);
                foreach (MeshConstructionRequest request in held)
                    tree.DeQueueRequest(request);
                MeshFilter tile = null;
                for (int frame = 0; frame < 2000 && tile == null; frame++)
                {
                    Player.RunFrame(0.25f);
                    tile = root.GetComponentsInChildren<MeshFilter>(true).FirstOrDefault(f => f.sharedMesh != null && f.sharedMesh.vertices.Length > 0);
                }
                Assert.NotNull(tile);
                Assert.Equal(running, VoxelTree.RunningCoroutines);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Starts a scene of an AR camera and a "Hall" at (0, 0, 2), and packs a tile set of one
        /// triangle tile for it into a new folder; returns the set's path.
        /// </summary>
        private static string StartHallWithTileSet(out GameObject hall)
        {
            BehindTheChecks.StartPlayer();
            BehindTheChecks.CreateDependencies();
            GameObject sceneHall = null;
            Player.Start("Main", () =>
            {
                PlayModeTests.BuildARCamera();
                sceneHall = new GameObject("Hall");
            });
            hall = sceneHall;
            hall.transform.position = new Vector3(0f, 0f, 2f);
            string folder = Path.Combine(Path.GetTempPath(), "meshset-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, "Hall_occlusion.3dt");
            using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                Write(zip, "tileset.json", Encoding.UTF8.GetBytes(
                    "{\"asset\":{\"version\":\"1.0\"},\"root\":{\"boundingVolume\":{\"sphere\":[0,0,0,1]},\"content\":{\"uri\":\"0.gltf\"}}}"));
                Write(zip, "0.gltf", File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Data", "triangle.gltf")));
            }

            return path;
        }

        private static void Write(ZipArchive zip, string name, byte[] bytes)
        {
            using (Stream stream = zip.CreateEntry(name).Open())
            {
                stream.Write(bytes, 0, bytes.Length);
            }
        }
    }
}
