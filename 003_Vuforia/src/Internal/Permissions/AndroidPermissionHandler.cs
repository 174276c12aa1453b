/*
 * Thin wrapper over Unity's Android permission API, so the requester checks and requests
 * permissions through an interface it can swap out.
 */
using UnityEngine.Android;

namespace Vuforia.Internal.Permissions
{
    /// <summary>
    ///     Android Permission Handler implementation
    /// </summary>
    internal class AndroidPermissionHandler : IAndroidPermissionHandler
    {
        public bool HasPermissionGranted(string permission)
        {
            return UnityEngine.Android.Permission.HasUserAuthorizedPermission(permission);
        }

        /// <summary>
        /// Nothing is returned here; each permission's result comes back later through the matching
        /// event on the supplied callbacks.
        /// </summary>
        public void RequestPermissions(string[] permissions, PermissionCallbacks callbacks)
        {
            UnityEngine.Android.Permission.RequestUserPermissions(permissions, callbacks);
        }
    }
}
