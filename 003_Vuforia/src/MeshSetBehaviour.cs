/*
 * Configures a voxel tree whose voxels are mesh-set voxels. Setup stores the zip handle, depth
 * limit, collider flag and material, and a distance-to-size ratio of 4 instead of the base 1.5
 * keeps tiles in range from farther away.
 */
using System;
using UnityEngine;

namespace Vuforia
{
    [ExecuteInEditMode]
    internal class MeshSetBehaviour : VoxelTree
    {
        internal bool colliderEnabled;
        private const float DISTANCE_SIZE_RATIO = 4f;

        internal void Setup(IntPtr zipHandlePtr, int maxDepth, bool withCollider, Material material)
        {
            this.zipHandle = zipHandlePtr;
            this.colliderEnabled = withCollider;
            this.ContentMaterial = material;
            this.MaxDepth = maxDepth;
        }

        protected override float GetDistanceSizeRatio()
        {
            return DISTANCE_SIZE_RATIO;
        }

        protected override Voxel CreateVoxel(GameObject body)
        {
            return body.AddComponent<MeshSetVoxel>();
        }
    }
}
