using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// A GameObject of the voxel pool with the components that draw its mesh.
    /// </summary>
    internal class VoxelGameObject
    {
        public GameObject gameObject;
        public MeshRenderer renderer;
        public MeshFilter meshFilter;
    }
}
