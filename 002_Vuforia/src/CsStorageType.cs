namespace Vuforia
{
    /// <summary>
    /// Numbered like the public StorageType, from 1.
    /// </summary>
    internal enum CsStorageType
    {
        STORAGE_TYPE_APP = 1,
        STORAGE_TYPE_APP_RESOURCE = 2,
        STORAGE_TYPE_ABSOLUTE = 3
    }
}
