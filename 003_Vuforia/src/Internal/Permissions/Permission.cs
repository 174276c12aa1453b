namespace Vuforia.Internal.Permissions
{
    /// <summary>
    /// The permissions the engine may need, mapped to each platform's own by PermissionExtensions.
    /// </summary>
    internal enum Permission
    {
        Camera = 0,
        Microphone = 1,

        /// <summary>
        /// Capturing camera images, which is what the camera permission grants: the same value as
        /// Camera, so every platform maps it to its camera permission.
        /// </summary>
        CameraCapture = Camera
    }
}
