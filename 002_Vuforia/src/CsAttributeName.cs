namespace Vuforia
{
    /// <summary>
    /// Vertex attributes a mesh can be asked for by name.
    /// </summary>
    internal enum CsAttributeName
    {
        POSITION = 0,
        NORMAL = 1,
        COLOR = 2,
        TEXCOORD0 = 3
    }
}
