namespace Vuforia
{
    /// <summary>
    /// The glTF accessor component type codes.
    /// </summary>
    internal enum CsAttributeComponentType
    {
        BYTE = 5120,
        UNSIGNED_BYTE = 5121,
        SHORT = 5122,
        UNSIGNED_SHORT = 5123,
        UNSIGNED_INT = 5125,
        FLOAT = 5126
    }
}
