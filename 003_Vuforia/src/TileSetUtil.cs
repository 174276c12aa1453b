/*
 * Opens a 3D Tiles tile set through CesiumTiles and reads values from its parsed JSON tiles.
 * LoadJsonFile resolves the storage path and opens the set into a native zip handle. It then
 * deserialises the tile set JSON, returning false with a warning at whichever step fails. The
 * other helpers report the tree depth and point spacing. They convert a tile's transform and
 * bounding volume into Unity coordinates with the remap (x, y, z) to (-x, z, -y).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;
using Vuforia.Internal.Utility;

namespace Vuforia
{
    static class TileSetUtil
    {
        const string OCCLUSION_MESH = "_occlusion";
        const string AUTHORING_TARGET = "_authoring";

        internal static bool LoadJsonFile(string dataSetName, string tileSetFilePath, out IntPtr zipHandle, out  PCTileSet tileSet, StorageType storageType = StorageType.APP_RESOURCE)
        {
            tileSet = null;
            zipHandle = new IntPtr(0);

            bool success;
            CesiumTiles.ErrorCode errorCode;
            // In the editor, app-resource sets are opened as absolute paths under the project's
            // data folder in Editor/Vuforia/<dataSetName>, not through the built storage path.
            if (Application.isEditor && storageType == StorageType.APP_RESOURCE)
            {
                // Convert file path to forward slashes for C++ library
                var directoryPath = tileSetFilePath.Replace('\\', '/');
                var parts = directoryPath.Split('/');
                var folder = parts[parts.Length - 1];

                // The folder name up to its "_occlusion" or "_authoring" marker is the prefix,
                // e.g. "Car_occlusion" gives prefix "Car" and path
                // .../Editor/Vuforia/<dataSet>/Car/Car_occlusion. The name must contain one of the
                // markers, otherwise Substring receives -1 and throws.
                var length = folder.IndexOf(OCCLUSION_MESH, StringComparison.Ordinal);

                if (length == -1)
                {
                    length = folder.IndexOf(AUTHORING_TARGET, StringComparison.Ordinal);
                }

                var prefix = folder.Substring(0, length);
                var fullPath = PosixPath.Join(Application.dataPath, "Editor", "Vuforia", dataSetName, prefix, folder);
                success = CesiumTiles.Create3DTiles(out zipHandle, fullPath, StorageType.ABSOLUTE, out errorCode);
            }
            else
            {
                // Outside the editor, app-resource paths gain a "Vuforia" folder and are converted
                // to the platform storage path. Other storage types pass through unchanged.
                if (storageType == StorageType.APP_RESOURCE)
                {
                    // Add Folder to Path
                    tileSetFilePath = PosixPath.Join("Vuforia", tileSetFilePath);
                    // Convert to System Resource Path
                    tileSetFilePath = VuforiaRuntimeUtilities.GetStoragePath(tileSetFilePath);
                }

                success = CesiumTiles.Create3DTiles(out zipHandle, tileSetFilePath, storageType, out errorCode);
            }

            if (!success)
            {
                Log.Warning($"Loading of target '{dataSetName}' has failed with error code: {errorCode}.");
                return false;
            }

            // A handle can open without holding a tile set, so this is checked before the JSON is
            // read.
            if (!CesiumTiles.Has3DTilesSet(zipHandle))
            {
                Log.Warning($"Loading of target '{dataSetName}' has failed.");
                return false;
            }

            CesiumTiles.Get3DTilesSet(zipHandle, out var pjStr);

            tileSet = JsonConvert.DeserializeObject<PCTileSet>(pjStr);

            // JSON without a root tile counts as failure. On that false return, tileSet may still
            // be non-null.
            if (tileSet?.root != null)
            {
                return true;
            }

            Log.Warning($"Parsing and loading of target '{dataSetName}' has failed.");
            return false;
        }

        internal static int GetDepth(PCTileSet tileSet)
        {
            // Depth is zero-based: a root alone gives 0, and a root with children gives 1.
            if (tileSet?.root == null)
            {
                return 0;
            }

            var depths = new HashSet<int>();

            GetTileDepths(tileSet.root, 0, depths);

            // Takes the largest collected depth. The set is never empty here, because the non-null
            // root always adds 0.
            return depths.OrderBy(d => d).Last();
        }

        static void GetTileDepths(PCTile tile, int tileDepth, HashSet<int> depths)
        {
            // Null children are skipped without recording a depth.
            if (tile == null)
            {
                return;
            }

            depths.Add(tileDepth);

            if (tile.children != null && tile.children.Length != 0)
            {
                var depth = tileDepth + 1;
                foreach (var t in tile.children)
                {
                    GetTileDepths(t, depth, depths);
                }
            }
        }

        // local center = Transform * Translation (last vector3 of the 4x4 float array)
        internal static Vector3 GetLocalCenter(PCTile tile)
        {
            if (tile == null)
            {
                return Vector3.zero;
            }

            var pos = Vector3.zero;
            var transform = tile.transform;

            // The 3D Tiles transform is a column-major 4x4 matrix, so indices 12, 13 and 14 hold
            // the translation. Index 15 is not read, which is why 15 elements suffice.
            if (transform != null && transform.Length >= 15)
            {
                // E.g. translation (1, 2, 3) becomes (-1, 3, -2).
                pos = new Vector3(-transform[12], transform[14], -transform[13]);
            }

            return pos;
        }

        internal static Bounds GetBounds(PCTile tile)
        {
            if (tile?.boundingVolume == null)
            {
                return new Bounds();
            }

            // Calculate bounds from the box or the sphere of the current tile
            var box = tile.boundingVolume.box;
            var sphere = tile.boundingVolume.sphere;

            // A box is a centre followed by three half-axis vectors. Each size is twice a
            // half-axis length, with the second and third swapped to follow the Y/Z remap. E.g.
            // half-axes of length 1, 2 and 3 give size (2, 6, 4).
            if (box != null && box.Length >= 12)
            {
                var center = new Vector3(-box[0], box[2], -box[1]);
                var halfDiagonal1 = new Vector3(box[3], box[5], box[4]);
                var halfDiagonal2 = new Vector3(box[6], box[8], box[7]);
                var halfDiagonal3 = new Vector3(box[9], box[11], box[10]);

                var s1 = 2f * halfDiagonal1.magnitude;
                var s2 = 2f * halfDiagonal3.magnitude;
                var s3 = 2f * halfDiagonal2.magnitude;

                return new Bounds(center, new Vector3(s1, s2, s3));
            }

            // A sphere is a centre plus radius and becomes a cube of side twice the radius, e.g.
            // radius 0.5 gives size (1, 1, 1).
            if (sphere != null && sphere.Length >= 4)
            {
                var center = new Vector3(-sphere[0], sphere[2], -sphere[1]);
                var radius = sphere[3];
                var s = 2f * radius;
                return new Bounds(center, new Vector3(s, s, s));
            }

            // Neither volume is usable: an empty Bounds at the origin.
            return new Bounds();
        }

        internal static float GetSpacing(PCTileSet tileSet)
        {
            if (tileSet?.extras == null)
            {
                // Spacing falls back to 0.01 when the tile set has no extras.
                return 0.01f;
            }

            return tileSet.extras.spacing;
        }
    }
}
