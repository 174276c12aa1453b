using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;
using Xunit;

namespace Vuforia.Tests
{
    /// <summary>
    /// Opens a packed tile set ("&lt;dataset&gt;_occlusion.3dt", a zip with tileset.json and a .pnts
    /// tile of 3 points, written here) the way the point cloud code does: TileSetUtil reads the tile
    /// set, a PointLoadTask reads the root tile's content through CesiumTiles and VuCesiumTiles.
    /// </summary>
    public class TileSetTests
    {
        [Fact]
        public void PointLoadTaskReadsThePointsOfAPackedTileSet()
        {
            string folder = Path.Combine(Path.GetTempPath(), "tileset-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, "Hall_occlusion.3dt");
            using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                Write(zip, "tileset.json", Encoding.UTF8.GetBytes(
                    "{\"asset\":{\"version\":\"1.0\"},\"root\":{\"boundingVolume\":{\"sphere\":[0,0,0,10]},\"content\":{\"uri\":\"0.pnts\"}}}"));
                // The .pnts layout: a 28-byte header, the feature table JSON, then its binary part.
                byte[] table = Encoding.UTF8.GetBytes("{\"POINTS_LENGTH\":3,\"POSITION\":{\"byteOffset\":0},\"RGB\":{\"byteOffset\":36}}");
                var pnts = new MemoryStream();
                var writer = new BinaryWriter(pnts);
                writer.Write(Encoding.ASCII.GetBytes("pnts"));
                foreach (int value in new[] { 1, 28 + table.Length + 45, table.Length, 45, 0, 0 })
                    writer.Write(value);
                writer.Write(table);
                foreach (float value in new float[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 })
                    writer.Write(value);
                writer.Write(new byte[] { 255, 0, 0, 0, 255, 0, 0, 0, 255 });
                Write(zip, "0.pnts", pnts.ToArray());
            }

            try
            {
                Assert.True(TileSetUtil.LoadJsonFile("Hall", path, out IntPtr zipHandle, out PCTileSet tileSet, StorageType.ABSOLUTE));
                var task = new PointLoadTask { FileName = tileSet.root.content.uri };
                object loaded = null;
                task.OnTaskCompletedEvent += result => loaded = result;
                task.Execute(zipHandle);
                CesiumTiles.Destroy3DTiles(zipHandle);

                // Native (x, y, z) becomes Unity's (-x, z, -y); the tile has no normals.
                var points = (ColoredPointCloudData)loaded;
                Assert.Equal(new[] { new Vector3(-1, 3, -2), new Vector3(-4, 6, -5), new Vector3(-7, 9, -8) }, points.PointPosition);
                Assert.Equal(new[] { Vector3.zero, Vector3.zero, Vector3.zero }, points.PointNormal);
                Assert.Equal(new[] { new Color32(255, 0, 0, 255), new Color32(0, 255, 0, 255), new Color32(0, 0, 255, 255) }, points.PointColor);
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
