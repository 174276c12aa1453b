namespace Vuforia
{
    /// <summary>
    /// Integer boolean of the 3D tiles and glTF calls, where 0 is false and TRUE is 1.
    /// </summary>
    internal enum CsBool
    {
        TRUE = 1
    }
}
