/*
 * Loads one tile's mesh from a zip handle through the native CesiumTiles calls and passes the
 * result to the task's completed event. Execute reads the mesh and replaces a missing or too-small
 * result with a one-vertex placeholder. It then calls SetDone, so this task never reports failure.
 * ReadTileMesh copies positions and indices out of native memory, mirrors X and reverses the
 * triangle winding. It releases the native mesh in a finally block, also on its early return.
 */
using System;
using UnityEngine;
using System.Runtime.InteropServices;

namespace Vuforia
{
    class DracoMeshData
    {
        internal Vector3[] vertices;
        internal int[] triangles;
    }

    class MeshLoadTask : FileIOTask
    {
        internal override void Execute(IntPtr zipHandle)
        {
            DracoMeshData tileData = ReadTileMesh(FileName, zipHandle);
            // Meshes with fewer than 3 vertices are replaced by a single vertex at the origin with
            // one degenerate triangle of zero indices, so consumers always get non-empty arrays.
            if (tileData?.vertices == null || tileData.vertices.Length < 3)
            {
                // Failed to load or empty tile
                tileData = new DracoMeshData() { triangles = new int[3], vertices = new Vector3[] { Vector3.zero } };
            }

            SetDone(tileData);
        }

        DracoMeshData ReadTileMesh(string filePath, IntPtr zipHandle)
        {
            // Empty arrays are the result for a mesh that failed to load or has no indices;
            // Execute then swaps in its placeholder.
            var result = new DracoMeshData() { triangles = new int[0], vertices = new Vector3[0] };

            // no support for empty mesh node right now (e.g. intermediary nodes)
            // draco won't load such files anyway
            bool isMeshLoaded = CesiumTiles.CreateMesh(out var meshSetPointer, zipHandle, filePath, out _);

            try
            {
                if (!isMeshLoaded || !CesiumTiles.HasMeshIndices(meshSetPointer))
                {
                    return result;
                }

                CesiumTiles.GetMeshVertexCount(meshSetPointer, out var vertexCount);
                CesiumTiles.GetMeshIndexCount(meshSetPointer, out var indicesCount);

                CesiumTiles.GetMeshAttributeList(meshSetPointer, out var attListPtr);

                // Load Attribute Data
                var vertices = GetAttributeDataVertices(attListPtr, (int)AttributeType.Position, vertexCount);
                // Negating X mirrors each vertex across the YZ plane, e.g. (1, 2, 3) becomes (-1,
                // 2, 3). Mirroring flips handedness, so the winding is reversed next to keep the
                // same faces front-facing.
                ConvertNativeTransformToUnity(ref vertices);

                var triangles = GetAttributeDataTriangles(meshSetPointer, indicesCount);
                RevertTrianglesIndicesOrder(ref triangles);

                result = new DracoMeshData()
                {
                    vertices = vertices,
                    triangles = triangles
                };
            }
            finally
            {
                CesiumTiles.DestroyMesh(meshSetPointer);
            }

            return result;
        }

        void ConvertNativeTransformToUnity(ref Vector3[] vertices)
        {
            for (var i = 0; i < vertices.Length; i++)
            {
                var vert = vertices[i];
                vertices[i] = new Vector3(-vert.x, vert.y, vert.z);
            }
        }

        void RevertTrianglesIndicesOrder(ref int[] triangles)
        {
            // Swaps the first and third index of each triangle, e.g. (0, 1, 2) becomes (2, 1, 0).
            // Indices left over past a multiple of three are not touched.
            for (var i = 0; i < triangles.Length / 3; i++)
            {
                var tmp = triangles[i * 3];
                triangles[i * 3] = triangles[i * 3 + 2];
                triangles[i * 3 + 2] = tmp;
            }
        }

        Vector3[] GetAttributeDataVertices(IntPtr attributeListPointer, int attributeType, int vertexCount)
        {
            CesiumTiles.GetAttributeListElement(attributeListPointer, attributeType, out var attributePointer);

            CesiumTiles.GetAttributeData(attributePointer, out var dataPointer);

            var vectorArray = new Vector3[vertexCount];
            // The byte count is vertexCount times the 12-byte Vector3 (three floats), so 100
            // vertices copy 1200 bytes.
            CesiumTiles.CopyAttributeData(dataPointer, ref vectorArray, vertexCount * Marshal.SizeOf(typeof(Vector3)));

            return vectorArray;
        }

        int[] GetAttributeDataTriangles(IntPtr meshSetPointer, int indicesCount)
        {
            var triangles = new int[indicesCount];

            // Indices are copied as 4-byte ints, so 300 indices copy 1200 bytes.
            CesiumTiles.CopyMeshIndexData(meshSetPointer, ref triangles, indicesCount * Marshal.SizeOf(typeof(int)));

            return triangles;
        }
    }
}
