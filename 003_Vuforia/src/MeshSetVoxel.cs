/*
 * Loads a tile's mesh data through a file task and turns the vertex and index arrays it returns
 * into a Unity mesh. The load result reaches the main thread and is stored in lock-guarded caches.
 * The build coroutine copies the caches into a mesh over several frames, adding normals and a
 * collider only at maximum depth. It then empties the caches and reports the mesh.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;

namespace Vuforia
{
    [ExecuteInEditMode]
    internal class MeshSetVoxel : Voxel
    {
        /// <summary>
        /// The caches are filled when the file load ends and read when the mesh is built; every
        /// access takes the lock.
        /// </summary>
        private Vector3[] mVertexCache = new Vector3[0];

        private int[] mIndexCache = new int[0];

        private readonly object mCacheLock = new object();

        internal override void UnloadContent()
        {
            ClearCache();
            base.UnloadContent();
        }

        protected override FileIOTask CreateLoadTask()
        {
            return new MeshLoadTask
            {
                FileName = base.Tile.content.uri
            };
        }

        protected override void OnContentLoaded(object loadedData)
        {
            base.OnContentLoaded(loadedData);
            DracoMeshData dracoMeshData = loadedData as DracoMeshData;
            // Results that are not mesh data or carry no vertices leave the caches as they are.
            if (dracoMeshData?.vertices != null)
            {
                lock (mCacheLock)
                {
                    mVertexCache = dracoMeshData.vertices;
                    mIndexCache = dracoMeshData.triangles;
                }
            }
        }

        protected override IEnumerator BuildContentMesh(MeshBuildCallback callback)
        {
            // 32-bit indices let one mesh address more than 65,535 vertices, the limit of the
            // default 16-bit format.
            Mesh mesh = new Mesh
            {
                indexFormat = IndexFormat.UInt32
            };
            lock (mCacheLock)
            {
                mesh.vertices = mVertexCache;
                mesh.triangles = mIndexCache;
            }

            // Each yield gives up the rest of the frame, spreading normal and collider work over
            // several frames.
            yield return null;
            if (base.IsMaxDepthLeafNode)
            {
                mesh.RecalculateNormals();
            }

            yield return null;
            // A collider is added only when the tree enables colliders and this voxel is at
            // maximum depth.
            if (((MeshSetBehaviour)mTreeBehaviour).colliderEnabled && base.IsMaxDepthLeafNode)
            {
                MeshCollider meshCollider = base.gameObject.AddComponent<MeshCollider>();
                meshCollider.cookingOptions = MeshColliderCookingOptions.None;
                meshCollider.sharedMesh = mesh;
                mCollider = meshCollider;
            }

            yield return null;
            mMeshFilter.sharedMesh = mesh;
            if (!mTreeBehaviour.OcclusionIsOn)
            {
                mMeshRenderer.enabled = false;
                mMeshRendererCanBeVisible = false;
            }

            // The mesh now holds the geometry, so the caches are emptied and the voxel stops
            // keeping the arrays.
            ClearCache();
            callback?.Invoke(mesh);
        }

        private void ClearCache()
        {
            lock (mCacheLock)
            {
                mVertexCache = new Vector3[0];
                mIndexCache = new int[0];
            }
        }
    }
}
