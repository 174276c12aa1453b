/*
 * Declares the raw P/Invoke surface into the native VuforiaEngine library for loading 3D Tiles
 * content and walking what it holds: a tile set, scenes with nested nodes and matrices, meshes,
 * point clouds, vertex attributes, materials, textures and samplers. Every call passes opaque
 * IntPtr handles and returns a CsResult status, except the Has queries, which return a CsBool
 * answer. No strings or buffers are converted on the managed side. Creation calls hand back a
 * handle plus a CsErrorCode, and tiles, scenes, point clouds and meshes each have a matching
 * Destroy call. Data flows downward: tiles feed scene, mesh and point cloud creation, and scenes
 * expose node lists. Nodes expose child nodes, meshes and matrices, and meshes and point clouds
 * expose attribute lists whose data is copied into caller buffers.
 */
using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    static class VuCesiumTiles
    {
        #region PUBLIC_MEMBER_FUNCTIONS

        /// <summary>
        /// Cdecl must match the native export convention; on 32-bit x86 a mismatch would unbalance
        /// the stack. path is a raw pointer, so the caller allocates the native string, keeps it
        /// alive for the call and frees it afterwards. When the result reports failure, error
        /// carries the reason. The handle written to tiles is released with cs3DTilesDestroy.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult cs3DTilesCreate(out IntPtr tiles, IntPtr path, CsStorageType storageType, out CsErrorCode error);

        /// <summary>
        /// Builds the tiles handle from cloud settings instead of a path; all five text inputs are
        /// raw pointers that the caller marshals and frees itself.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult cs3DTilesCreateFromCloudConfig(out IntPtr tiles, IntPtr targetId, IntPtr userAuth, IntPtr secretAuth, IntPtr assetType, IntPtr asset, out CsErrorCode error);

        /// <summary>
        /// Returns the answer itself rather than a CsResult, so it tells the caller whether there
        /// is a tile set for cs3DTilesGetTileSet to read.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsBool cs3DTilesHasTileSet(IntPtr tiles);

        /// <summary>
        /// jsonTextBuffer comes back as a pointer to native text, and the caller must convert it,
        /// because no string marshalling happens here.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult cs3DTilesGetTileSet(IntPtr tiles, out IntPtr jsonTextBuffer);

        /// <summary>
        /// Releases a handle from either tiles creation call; the IntPtr must not be passed to any
        /// call afterwards.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult cs3DTilesDestroy(IntPtr tiles);

        /// <summary>
        /// Loads scenes from an entry inside an already created tiles handle; entryPath is a
        /// caller-marshalled string pointer, and the result is released with csScenesDestroy.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csScenesLoad(out IntPtr scenes, IntPtr tiles, IntPtr entryPath, out CsErrorCode error);

        /// <summary>
        /// Takes the same inputs and gives the same outputs as csScenesLoad, but the load skips
        /// materials.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csScenesLoadWithoutMaterials(out IntPtr scenes, IntPtr tiles, IntPtr entryPath, out CsErrorCode error);

        /// <summary>
        /// The raw-file variants take a path and a storage type instead of a tiles handle, so no
        /// tiles creation call is needed first.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csScenesLoadFromRawFile(out IntPtr scenes, IntPtr path, CsStorageType storageType, out CsErrorCode error);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csScenesLoadWithoutMaterialsFromRawFile(out IntPtr scenes, IntPtr path, CsStorageType storageType, out CsErrorCode error);

        /// <summary>
        /// Releases a scenes handle from any of the four load calls.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csScenesDestroy(IntPtr scenes);

        /// <summary>
        /// Lists are walked by reading the int size first and then fetching each element by int
        /// index; the scene, node, mesh and attribute lists all follow this shape.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csSceneListGetSize(IntPtr list, out int listSize);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csSceneListGetElement(IntPtr list, int element, out IntPtr scene);

        /// <summary>
        /// Names of scenes, nodes, materials and textures all come back as raw pointers to native
        /// text, which the caller converts.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csSceneGetName(IntPtr scene, out IntPtr name);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csSceneGetNodeList(IntPtr scene, out IntPtr nodeList);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csNodeListGetSize(IntPtr list, out int listSize);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csNodeListGetElement(IntPtr list, int element, out IntPtr node);

        /// <summary>
        /// Nodes nest, since each node yields its own child node list, so a full walk recurses
        /// downward from the scene's node list.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csNodeGetNodeList(IntPtr node, out IntPtr nodeList);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csNodeGetMeshList(IntPtr node, out IntPtr meshList);

        /// <summary>
        /// matrix is an opaque handle; csMatrixGetValues turns it into a pointer to the values, and
        /// no element count appears in that signature.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csNodeGetMatrix(IntPtr node, out IntPtr matrix);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csNodeGetName(IntPtr node, out IntPtr name);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csMatrixGetValues(IntPtr matrix, out IntPtr values);

        /// <summary>
        /// Like meshes, point clouds are created either from a tiles entry or from a raw file, and
        /// they are released with csPointCloudDestroy.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csPointCloudCreate(out IntPtr pointCloud, IntPtr tiles, IntPtr entryPath, out CsErrorCode error);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csPointCloudCreateFromRawFile(out IntPtr pointCloud, IntPtr path, CsStorageType storageType, out CsErrorCode error);

        /// <summary>
        /// The vertex count and the attribute list describe the points; the attribute bytes are
        /// copied out through csAttributeDataCopyData.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csPointCloudGetVertexCount(IntPtr pointCloud, out int vertexCount);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csPointCloudGetAttributeList(IntPtr pointCloud, out IntPtr attributes);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csPointCloudDestroy(IntPtr pointCloud);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csMeshListGetSize(IntPtr list, out int listSize);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csMeshListGetElement(IntPtr list, int element, out IntPtr mesh);

        /// <summary>
        /// Creates a standalone mesh; meshes reached through a node's mesh list come from
        /// csMeshListGetElement instead.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csMeshCreate(out IntPtr mesh, IntPtr tiles, IntPtr entryPath, out CsErrorCode error);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csMeshCreateFromRawFile(out IntPtr mesh, IntPtr path, CsStorageType storageType, out CsErrorCode error);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csMeshGetVertexCount(IntPtr mesh, out int vertexCount);

        /// <summary>
        /// Gates the index calls below: check it before reading the index count, the index type or
        /// the index data.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsBool csMeshHasIndices(IntPtr mesh);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csMeshGetIndexCount(IntPtr mesh, out int indexCount);

        /// <summary>
        /// The index element type uses the same CsAttributeComponentType as vertex attributes.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csMeshGetIndexType(IntPtr mesh, out CsAttributeComponentType indexType);

        /// <summary>
        /// The caller owns buffer and passes its capacity as bufferSize; the index count and index
        /// type are the inputs for sizing it.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csMeshCopyIndexData(IntPtr mesh, IntPtr buffer, int bufferSize);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csMeshGetAttributeList(IntPtr mesh, out IntPtr attributes);

        /// <summary>
        /// Gates csMeshGetMaterial.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsBool csMeshHasMaterial(IntPtr mesh);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csMeshGetMaterial(IntPtr mesh, out IntPtr material);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csMeshDestroy(IntPtr mesh);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csAttributeListGetSize(IntPtr list, out int listSize);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csAttributeListGetElement(IntPtr list, int element, out IntPtr attribute);

        /// <summary>
        /// Looks up an attribute by CsAttributeName rather than by position, as an alternative to
        /// walking the list.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csAttributeListGetElementByName(IntPtr list, CsAttributeName name, out IntPtr attribute);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csAttributeGetName(IntPtr attribute, out CsAttributeName attributeName);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csAttributeGetComponentType(IntPtr attribute, out CsAttributeComponentType componentType);

        /// <summary>
        /// Component type and data type together describe the layout of each attribute element,
        /// which the caller needs to size the copy buffer.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csAttributeGetDataType(IntPtr attribute, out CsAttributeDataType dataType);

        /// <summary>
        /// Returns an attribute data handle, not the bytes; csAttributeDataCopyData copies the
        /// bytes into a buffer the caller provides.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csAttributeGetAttributeData(IntPtr attribute, out IntPtr data);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csAttributeDataCopyData(IntPtr attributeData, IntPtr buffer, int bufferSize);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csMaterialGetBaseColorFactor(IntPtr material, out IntPtr values);

        /// <summary>
        /// Gates csMaterialGetBaseColorTexture.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsBool csMaterialHasBaseColorTexture(IntPtr material);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csMaterialGetBaseColorTexture(IntPtr material, out IntPtr texture);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csMaterialGetName(IntPtr material, out IntPtr name);

        /// <summary>
        /// A texture splits into a source, which leads to an image, and a sampler, which holds the
        /// min and mag filters and the S and T wrap modes.
        /// </summary>
        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csTextureGetSource(IntPtr texture, out IntPtr textureSource);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csTextureGetSampler(IntPtr texture, out IntPtr sampler);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csTextureGetName(IntPtr texture, out IntPtr name);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csTextureSourceGetImage(IntPtr textureSource, out IntPtr image);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csSamplerGetMinFilter(IntPtr sampler, out CsTextureFilterType minFilter);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csSamplerGetMagFilter(IntPtr sampler, out CsTextureFilterType magFilter);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csSamplerGetWrapS(IntPtr sampler, out CsTextureWrapType wrapS);

        [DllImport("VuforiaEngine", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CsResult csSamplerGetWrapT(IntPtr sampler, out CsTextureWrapType wrapT);

        #endregion // PUBLIC_MEMBER_FUNCTIONS
    }
}
