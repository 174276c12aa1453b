namespace Vuforia
{
    /// <summary>
    /// A tile VoxelTree shows, with the voxel and pooled GameObject that draw it.
    /// </summary>
    internal class ContentTile
    {
        public PCTile tile;
        public Voxel voxel;
        public VoxelGameObject voxelGameObject;
    }
}
