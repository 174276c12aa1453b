using Newtonsoft.Json;
using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// A tile of a 3D tiles tile set, as read from its JSON, plus the placement VoxelTree computes
    /// for it.
    /// </summary>
    internal class PCTile
    {
        /// <summary>
        /// Numbered depth-first from the root (0) by VoxelTree.
        /// </summary>
        [JsonIgnore] public int id;
        [JsonIgnore] public int depth;

        public PCTile[] children;

        /// <summary>
        /// Column-major 4x4 matrix; the translation is in elements 12 to 14.
        /// </summary>
        public float[] transform;

        public PCBoundingVolume boundingVolume;

        /// <summary>
        /// Null for a tile without content of its own.
        /// </summary>
        public PCTileContent content;

        [JsonIgnore] public Vector3 relativeToRootPosition;
        [JsonIgnore] public Bounds visibilityBounds;
    }

    /// <summary>
    /// The volume a tile fills: a box (center and three half-axes, 12 numbers) or a sphere (center
    /// and radius, 4 numbers).
    /// </summary>
    internal class PCBoundingVolume
    {
        public float[] box;
        public float[] sphere;
    }

    internal class PCTileContent
    {
        /// <summary>
        /// The path of the tile's mesh or point cloud inside the tile set.
        /// </summary>
        public string uri;
    }
}
