using System;
using System.Runtime.InteropServices;
using Vuforia.CesiumAPI;
using Vuforia.Internal.NativeBridge;

namespace Vuforia
{
    /// <summary>
    /// The 3D tiles of mesh sets and point clouds, read through the native engine's cs* calls that
    /// VuCesiumTiles declares. Every call returns or reports success; handles come from the Create
    /// calls and are released by the matching Destroy call.
    /// </summary>
    internal static class CesiumTiles
    {
        /// <summary>
        /// Why a tile set could not be opened.
        /// </summary>
        internal enum ErrorCode
        {
            NONE,
            FILE_LOAD_FAILED,
            INVALID_FORMAT
        }

        #region TILE_SETS

        /// <summary>
        /// Opens the tile set at path, which is resolved for its storage type.
        /// </summary>
        internal static bool Create3DTiles(out IntPtr tiles, string path, StorageType storageType, out ErrorCode errorCode)
        {
            using (var nativePath = new NativeString(path))
            {
                var result = VuCesiumTiles.cs3DTilesCreate(out tiles, nativePath.Ptr, storageType.ToCsStorageType(), out var error);
                errorCode = error.ToErrorCode();
                return result == CsResult.OK;
            }
        }

        internal static void Destroy3DTiles(IntPtr tiles)
        {
            VuCesiumTiles.cs3DTilesDestroy(tiles);
        }

        internal static bool Has3DTilesSet(IntPtr tiles)
        {
            return VuCesiumTiles.cs3DTilesHasTileSet(tiles) == CsBool.TRUE;
        }

        /// <summary>
        /// The JSON text of the tile set, or null when it cannot be read.
        /// </summary>
        internal static void Get3DTilesSet(IntPtr tiles, out string json)
        {
            json = VuCesiumTiles.cs3DTilesGetTileSet(tiles, out var jsonTextBuffer) == CsResult.OK
                ? Marshal.PtrToStringUTF8(jsonTextBuffer)
                : null;
        }

        #endregion // TILE_SETS

        #region MESHES

        /// <summary>
        /// Decodes the mesh stored at file inside the tile set.
        /// </summary>
        internal static bool CreateMesh(out IntPtr mesh, IntPtr tiles, string file, out ErrorCode errorCode)
        {
            using (var nativeFile = new NativeString(file))
            {
                var result = VuCesiumTiles.csMeshCreate(out mesh, tiles, nativeFile.Ptr, out var error);
                errorCode = error.ToErrorCode();
                return result == CsResult.OK;
            }
        }

        internal static void DestroyMesh(IntPtr mesh)
        {
            VuCesiumTiles.csMeshDestroy(mesh);
        }

        internal static bool HasMeshIndices(IntPtr mesh)
        {
            return VuCesiumTiles.csMeshHasIndices(mesh) == CsBool.TRUE;
        }

        internal static void GetMeshVertexCount(IntPtr mesh, out int vertexCount)
        {
            VuCesiumTiles.csMeshGetVertexCount(mesh, out vertexCount);
        }

        internal static void GetMeshIndexCount(IntPtr mesh, out int indexCount)
        {
            VuCesiumTiles.csMeshGetIndexCount(mesh, out indexCount);
        }

        internal static void GetMeshAttributeList(IntPtr mesh, out IntPtr attributes)
        {
            VuCesiumTiles.csMeshGetAttributeList(mesh, out attributes);
        }

        /// <summary>
        /// Copies the indices into indices, widening 8- and 16-bit indices to int.
        /// </summary>
        internal static void CopyMeshIndexData(IntPtr mesh, ref int[] indices, int bufferSize)
        {
            VuCesiumTiles.csMeshGetIndexType(mesh, out var indexType);
            if (indexType == CsAttributeComponentType.UNSIGNED_INT)
            {
                CopyData(mesh, indices, bufferSize, VuCesiumTiles.csMeshCopyIndexData);
                return;
            }

            var indexSize = indexType == CsAttributeComponentType.UNSIGNED_SHORT ? sizeof(ushort) : sizeof(byte);
            var bytes = new byte[indices.Length * indexSize];
            CopyData(mesh, bytes, bytes.Length, VuCesiumTiles.csMeshCopyIndexData);
            for (var i = 0; i < indices.Length; i++)
            {
                indices[i] = indexSize == sizeof(ushort) ? BitConverter.ToUInt16(bytes, i * indexSize) : bytes[i];
            }
        }

        #endregion // MESHES

        #region POINT_CLOUDS

        /// <summary>
        /// Decodes the point cloud stored at file inside the tile set.
        /// </summary>
        internal static bool CreatePointCloud(out IntPtr pointCloud, IntPtr tiles, string file, out ErrorCode errorCode)
        {
            using (var nativeFile = new NativeString(file))
            {
                var result = VuCesiumTiles.csPointCloudCreate(out pointCloud, tiles, nativeFile.Ptr, out var error);
                errorCode = error.ToErrorCode();
                return result == CsResult.OK;
            }
        }

        internal static void DestroyPointCloud(IntPtr pointCloud)
        {
            VuCesiumTiles.csPointCloudDestroy(pointCloud);
        }

        internal static void GetPointCloudVertexCount(IntPtr pointCloud, out int vertexCount)
        {
            VuCesiumTiles.csPointCloudGetVertexCount(pointCloud, out vertexCount);
        }

        internal static void GetPointCloudAttributeList(IntPtr pointCloud, out IntPtr attributes)
        {
            VuCesiumTiles.csPointCloudGetAttributeList(pointCloud, out attributes);
        }

        #endregion // POINT_CLOUDS

        #region ATTRIBUTES

        /// <summary>
        /// The attribute of the given AttributeType; IntPtr.Zero when the list has none.
        /// </summary>
        internal static void GetAttributeListElement(IntPtr attributes, int attributeType, out IntPtr attribute)
        {
            if (VuCesiumTiles.csAttributeListGetElementByName(attributes, (CsAttributeName)attributeType, out attribute) != CsResult.OK)
            {
                attribute = IntPtr.Zero;
            }
        }

        internal static void GetAttributeData(IntPtr attribute, out IntPtr data)
        {
            if (VuCesiumTiles.csAttributeGetAttributeData(attribute, out data) != CsResult.OK)
            {
                data = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Copies bufferSize bytes of attribute data into buffer; buffer is left as it is when the
        /// data cannot be copied.
        /// </summary>
        internal static void CopyAttributeData<T>(IntPtr data, ref T[] buffer, int bufferSize) where T : struct
        {
            CopyData(data, buffer, bufferSize, VuCesiumTiles.csAttributeDataCopyData);
        }

        #endregion // ATTRIBUTES

        /// <summary>
        /// Runs the native copy into buffer while the buffer is pinned, and returns its result.
        /// </summary>
        internal static CsResult CopyData<T>(IntPtr source, T[] buffer, int bufferSize, Func<IntPtr, IntPtr, int, CsResult> copy) where T : struct
        {
            var handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                return copy(source, handle.AddrOfPinnedObject(), bufferSize);
            }
            finally
            {
                handle.Free();
            }
        }
    }
}
