using UnityEngine.Android;

namespace Vuforia.Internal.Permissions
{
    /// <summary>
    /// Android's runtime permission calls, behind an interface so they can be replaced.
    /// </summary>
    internal interface IAndroidPermissionHandler
    {
        bool HasPermissionGranted(string permission);

        void RequestPermissions(string[] permissions, PermissionCallbacks callbacks);
    }
}
