namespace Vuforia
{
    /// <summary>
    /// The vertex attributes read from mesh and point cloud tiles, with the values of
    /// CsAttributeName.
    /// </summary>
    internal enum AttributeType
    {
        Position = 0,
        Normal = 1,
        Color = 2
    }
}
