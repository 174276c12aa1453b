using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.Host;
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
            BehindTheChecks.StartPlayer();
            BehindTheChecks.CreateDependencies();
            GameObject hall = null;
            Player.Start("Main", () =>
            {
                PlayModeTests.BuildARCamera();
                hall = new GameObject("Hall");
            });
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

        private static void Write(ZipArchive zip, string name, byte[] bytes)
        {
            using (Stream stream = zip.CreateEntry(name).Open())
            {
                stream.Write(bytes, 0, bytes.Length);
            }
        }
    }
}
