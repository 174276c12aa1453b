namespace Vuforia.Internal.Permissions
{
    /// <summary>
    /// The permissions the engine may need, mapped to each platform's own by PermissionExtensions.
    /// </summary>
    internal enum Permission
    {
        Camera = 0,
        Microphone = 1
    }
}
