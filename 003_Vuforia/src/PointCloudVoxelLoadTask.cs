/*
 * Reads a point cloud tile's positions, normals and colours from a zip handle through CesiumTiles
 * and passes them to the task's completed event. ReadTilePoints always sets PointPosition, so
 * Execute calls SetDone. When the native tile fails to open, the data it passes on holds empty
 * arrays. Positions and normals go through the same axis remap. Colours are expanded from three
 * bytes per point to opaque Color32 values.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// Per-point arrays indexed alike; a null PointPosition marks data that was never filled.
    /// </summary>
    struct ColoredPointCloudData
    {
        internal Vector3[] PointPosition;
        internal Color32[] PointColor;
        internal Vector3[] PointNormal;

        internal bool IsNull()
        {
            return this.PointPosition == null;
        }
    }

    class PointLoadTask : FileIOTask
    {
        internal override void Execute(IntPtr zipHandle)
        {
            var dataSet = ReadTilePoints(this.FileName, zipHandle);
            if (!dataSet.IsNull())
            {
                this.SetDone(dataSet);
            }
            else
            {
                this.SetFailed();
            }
        }

        ColoredPointCloudData ReadTilePoints(string filePath, IntPtr zipHandle)
        {
            var cloudData = new ColoredPointCloudData();

            var pcHandle = new IntPtr(0);
            var isLocalTileLoaded = CesiumTiles.CreatePointCloud(out pcHandle, zipHandle, filePath, out _);

            if (!isLocalTileLoaded)
            {
                // Empty rather than null arrays, so the result is not IsNull and PointCloudVoxel
                // then drops it as empty.
                cloudData.PointPosition = new Vector3[0];
                cloudData.PointNormal = new Vector3[0];
                cloudData.PointColor = new Color32[0];
                return cloudData;
            }

            var vertexCount = 0;
            CesiumTiles.GetPointCloudVertexCount(pcHandle, out vertexCount);

            var attListPtr = new IntPtr(0);
            CesiumTiles.GetPointCloudAttributeList(pcHandle, out attListPtr);

            var vertices = GetAttributeDataInVector3(attListPtr, (int)AttributeType.Position, vertexCount);
            var normals = GetAttributeDataInVector3(attListPtr, (int)AttributeType.Normal, vertexCount);

            ChangeNativeTransformToUnity(ref vertices);
            ChangeNativeTransformToUnity(ref normals);

            var colors = GetAttributeDataInColor(attListPtr, vertexCount);

            cloudData.PointPosition = vertices;
            cloudData.PointNormal = normals;
            cloudData.PointColor = colors;

            // The native point cloud is released only after every attribute has been copied into
            // managed arrays.
            CesiumTiles.DestroyPointCloud(pcHandle);

            return cloudData;
        }

        void ChangeNativeTransformToUnity(ref Vector3[] vertices)
        {
            for (var i = 0; i < vertices.Length; i++)
            {
                var vert = vertices[i];
                // Maps native (x, y, z) to Unity (-x, z, -y), e.g. (1, 2, 3) becomes (-1, 3, -2).
                // TileSetUtil uses the same remap for tile centres and bounds.
                vertices[i] = new Vector3(-vert.x, vert.z, -vert.y);
            }
        }

        Color32[] GetAttributeDataInColor(IntPtr attributeListPointer, int vertexCount)
        {
            CesiumTiles.GetAttributeListElement(attributeListPointer, (int)AttributeType.Color, out var attColorPointer);
            return GetColorArray(attColorPointer, vertexCount);
        }

        Color32[] GetColorArray(IntPtr colorAttributePointer, int vertexCount)
        {
            CesiumTiles.GetAttributeData(colorAttributePointer, out var dataPointer);

            // Three bytes per point, read as red, green and blue. E.g. 2 points read 6 bytes; i
            // then takes 0 and 3, writing pointCol[0] and pointCol[1].
            var byteArray = new byte[vertexCount * 3];
            CesiumTiles.CopyAttributeData(dataPointer, ref byteArray, vertexCount * 3);

            // Convert to Color32
            var pointCol = new Color32[vertexCount];

            for (var i = 0; i < byteArray.Length; i += 3)
            {
                // The tile holds no alpha, so the points are opaque.
                pointCol[i / 3] = new Color32(byteArray[i], byteArray[i + 1], byteArray[i + 2], 255);
            }
            return pointCol;
        }

        Vector3[] GetAttributeDataInVector3(IntPtr attributeListPointer, int attributeType, int vertexCount)
        {
            CesiumTiles.GetAttributeListElement(attributeListPointer, attributeType, out var attributePointer);

            CesiumTiles.GetAttributeData(attributePointer, out var dataPointer);

            var vectorArray = new Vector3[vertexCount];
            // Copies vertexCount times 12 bytes, one Vector3 of three floats per point.
            CesiumTiles.CopyAttributeData(dataPointer, ref vectorArray, vertexCount * Marshal.SizeOf(typeof(Vector3)));

            return vectorArray;
        }
    }
}
