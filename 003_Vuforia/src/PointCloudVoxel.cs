/*
 * Loads a point cloud tile through a PointLoadTask on the tile's content uri and turns the points
 * into a Unity mesh over several frames. OnContentLoaded stores non-empty data in mPointCache
 * under mLoadingLock. The BuildContentMesh coroutine later reads that cache. It builds a points
 * mesh when geometry shaders are supported, and four vertices and two triangles per point
 * otherwise. It yields periodically so a large cloud is not built in one frame, then hands the
 * finished mesh to the callback.
 */
using System.Collections;
using Vuforia.Internal.Utility;
using UnityEngine;
using UnityEngine.Rendering;
using System;

namespace Vuforia
{
    // Point Cloud Voxel is another flavour of the Voxel class to accommodate the point cloud target's
    // file content and how it is loaded. Additionally this voxel can produce its mesh to be instantiated
    // asynchronously to not lock up the main thread.
    [ExecuteInEditMode]
    class PointCloudVoxel : Voxel
    {
        ColoredPointCloudData mPointCache;
        /// <summary>
        /// Points processed between yields: the loops yield at indices 0, 2000, 4000 and so on, so
        /// 5000 points take three yields.
        /// </summary>
        const int MAX_POINT_COUNT_PER_FRAME = 2000;

        readonly object mLoadingLock = new object();

        protected override FileIOTask CreateLoadTask()
        {
            var pointLoadtask = new PointLoadTask();
            pointLoadtask.FileName = Tile.content.uri;
            return pointLoadtask;
        }

        protected override void OnContentLoaded(object loadedData)
        {
            base.OnContentLoaded(loadedData);

            var cloudData = (ColoredPointCloudData)loadedData;
            // Empty clouds are dropped here, leaving any earlier cache in place.
            if (cloudData.PointPosition.Length == 0)
            {
                return;
            }
            lock(mLoadingLock)
            {
                mPointCache = cloudData;
            }
        }

        protected override IEnumerator BuildContentMesh(MeshBuildCallback callback)
        {
            // Nothing cached yet: the coroutine ends without calling the callback at all.
            if (mPointCache.IsNull())
            {
                yield break;
            }

            var mesh = new Mesh();
            // 32-bit indices are needed once a mesh has more than 65536 vertices, which the quad
            // path reaches at 16384 points since it uses four vertices per point.
            mesh.indexFormat = IndexFormat.UInt32;

            int pointCount;
            lock (mLoadingLock)
            {
                pointCount = this.mPointCache.PointPosition.Length ;

                // An empty cache reports null to the callback, unlike the missing-cache case
                // above.
                if (pointCount == 0)
                {
                    if (callback != null)
                    {
                        callback(null);
                    }
                    yield break;
                }
            }

            int[] indices;

            // Points path: the cached arrays become the vertex attributes directly, and each point
            // is its own index, e.g. 3 points give indices 0, 1, 2.
            if (PCShaderSupportUtil.IsGeometryShaderSupported())
            {
                mesh.vertices = mPointCache.PointPosition;
                mesh.colors32 = mPointCache.PointColor;
                mesh.normals = mPointCache.PointNormal;

                indices = new int[pointCount];

                for (var i = 0; i < pointCount; ++i)
                {
                    indices[i] = i;

                    if ((i % MAX_POINT_COUNT_PER_FRAME) == 0)
                    {
                        yield return null;
                    }
                }

                mesh.SetIndices(indices, MeshTopology.Points, 0);
            }
            else
            {
                // Quad path: each point becomes four vertices sharing its position, colour and
                // normal, told apart only by their corner UVs. Six indices per point form two
                // triangles. E.g. point 2 uses vertices 8 to 11 and writes indices 12 to 17 as 8,
                // 9, 10, 10, 11, 8.
                var vertexCount = 4 * pointCount;

                var quadVertices = new Vector3[vertexCount];
                var quadNormals = new Vector3[vertexCount];
                // The cached Color32 values widen to Color here, as they are assigned through
                // mesh.colors.
                var quadColors = new Color[vertexCount];
                var quadUVs = new Vector2[vertexCount];

                indices = new int[6 * pointCount];

                for (var i = 0; i < pointCount; ++i)
                {
                    var position = this.mPointCache.PointPosition[i];
                    var color = this.mPointCache.PointColor[i];
                    var normal = this.mPointCache.PointNormal[i];

                    var startIndex = 4 * i;
                    quadVertices[startIndex + 0] = position;
                    quadVertices[startIndex + 1] = position;
                    quadVertices[startIndex + 2] = position;
                    quadVertices[startIndex + 3] = position;

                    quadColors[startIndex + 0] = color;
                    quadColors[startIndex + 1] = color;
                    quadColors[startIndex + 2] = color;
                    quadColors[startIndex + 3] = color;

                    quadNormals[startIndex + 0] = normal;
                    quadNormals[startIndex + 1] = normal;
                    quadNormals[startIndex + 2] = normal;
                    quadNormals[startIndex + 3] = normal;

                    // Corners run (-1,-1), (-1,1), (1,1), (1,-1), in the same order the two
                    // triangles below reference them.
                    quadUVs[startIndex + 0] = new Vector2(-1.0f, -1.0f);
                    quadUVs[startIndex + 1] = new Vector2(-1.0f, 1.0f);
                    quadUVs[startIndex + 2] = new Vector2(1.0f, 1.0f);
                    quadUVs[startIndex + 3] = new Vector2(1.0f, -1.0f);

                    indices[6 * i] = startIndex;
                    indices[6 * i + 1] = startIndex + 1;
                    indices[6 * i + 2] = startIndex + 2;
                    indices[6 * i + 3] = startIndex + 2;
                    indices[6 * i + 4] = startIndex + 3;
                    indices[6 * i + 5] = startIndex;

                    if ((i % MAX_POINT_COUNT_PER_FRAME) == 0)
                    {
                        yield return null;
                    }
                }

                mesh.vertices = quadVertices;
                mesh.colors = quadColors;
                mesh.uv = quadUVs;
                mesh.normals = quadNormals;

                mesh.SetIndices(indices, MeshTopology.Triangles, 0);
            }

            // Reached only after the whole loop has run; a null callback is skipped.
            callback?.Invoke(mesh);
        }
    }
}
