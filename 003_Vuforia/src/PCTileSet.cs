namespace Vuforia
{
    /// <summary>
    /// A 3D tiles tile set as read from its JSON.
    /// </summary>
    internal class PCTileSet
    {
        public PCTile root;

        /// <summary>
        /// Null when the tile set has no extras.
        /// </summary>
        public PCTileSetExtras extras;
    }

    internal class PCTileSetExtras
    {
        /// <summary>
        /// The distance between neighbouring points of the point cloud.
        /// </summary>
        public float spacing;
    }
}
