namespace Vuforia
{
    /// <summary>
    /// Each value is the number of components of one element, and callers use it as that count.
    /// </summary>
    internal enum CsAttributeDataType
    {
        SCALAR = 1,
        VEC2 = 2,
        VEC3 = 3,
        VEC4 = 4
    }
}
