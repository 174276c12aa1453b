using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// Reuses the GameObjects of tiles that go out of view, so moving through a tile tree does not
    /// create and destroy GameObjects all the time. A returned GameObject keeps its Voxel.
    /// </summary>
    internal class VoxelPool
    {
        readonly Stack<VoxelGameObject> mFreeVoxels = new Stack<VoxelGameObject>();

        /// <summary>
        /// A free GameObject, active, or a new one.
        /// </summary>
        internal void Get(out VoxelGameObject voxelGameObject)
        {
            while (mFreeVoxels.Count > 0)
            {
                voxelGameObject = mFreeVoxels.Pop();
                // A pooled GameObject dies with the tree it was parented to.
                if (voxelGameObject.gameObject != null)
                {
                    voxelGameObject.gameObject.SetActive(true);
                    return;
                }
            }

            var gameObject = new GameObject("Voxel");
            voxelGameObject = new VoxelGameObject
            {
                gameObject = gameObject,
                meshFilter = gameObject.AddComponent<MeshFilter>(),
                renderer = gameObject.AddComponent<MeshRenderer>()
            };
        }

        /// <summary>
        /// Unloads the tile's voxel and keeps its GameObject, inactive, for the next Get.
        /// </summary>
        internal void Return(ContentTile contentTile)
        {
            contentTile.voxel.Clear();
            contentTile.voxelGameObject.meshFilter.sharedMesh = null;
            contentTile.voxelGameObject.gameObject.SetActive(false);
            mFreeVoxels.Push(contentTile.voxelGameObject);
        }
    }
}
