using System;
using UnityEngine;
using UnityEngine.Rendering;

namespace Vuforia
{
    /// <summary>
    /// The MeshSetLoaderUtility allows for the runtime loading of a tileset in the meshset format.
    /// It uses TileSetUtil to load the root tileset, creates a hidden root object with a MeshSetBehaviour
    /// for the tileset data and adds a MeshSetRenderer for it to the parent object.
    /// </summary>
    internal static class MeshSetLoaderUtility
    {
        internal static GameObject Load(string dataSetName, string path, Transform parentTransform, bool withCollider, bool withOcclusion, StorageType storageType, out MeshSetRenderer meshSetRenderer, Material applyingMaterial = null)
        {
            meshSetRenderer = null;
            IntPtr rootTileSet;
            PCTileSet tilesets;

            const HideFlags hideFlags = HideFlags.HideAndDontSave;

            // On load failure meshSetRenderer stays null and nothing is created.
            if (TileSetUtil.LoadJsonFile(dataSetName, path, out rootTileSet, out tilesets, storageType) == false)
                return null;

            var depth = TileSetUtil.GetDepth(tilesets);
            // A new DepthMask material is created only when none is passed in, so a passed
            // material is used as-is.
            Material materialInstance = applyingMaterial == null ? new Material(Shader.Find("DepthMask")) : applyingMaterial;

            GameObject meshSetRoot = new GameObject("MeshSetRoot");
            meshSetRoot.transform.localPosition = Vector3.zero;
            meshSetRoot.transform.localRotation = Quaternion.identity;
            // The root is hidden and not saved with the scene, so the caller owns its destruction.
            meshSetRoot.hideFlags = hideFlags;

            MeshSetBehaviour meshSet = meshSetRoot.AddComponent<MeshSetBehaviour>();
            meshSet.Setup(rootTileSet, depth, withCollider, materialInstance);
            // Setup must run before Initialize, which ties the tiles to the parent transform.
            meshSet.Initialize(parentTransform, meshSetRoot.transform, tilesets.root, withOcclusion);

            // The renderer goes on the parent, not on the hidden root.
            meshSetRenderer = parentTransform.gameObject.AddComponent<MeshSetRenderer>();
            meshSetRenderer.SetMeshSet(meshSet);

            return meshSetRoot;
        }
    }
}
