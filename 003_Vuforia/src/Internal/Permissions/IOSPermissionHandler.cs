/*
 * Forwards checks and requests to Unity's user-authorization API; a coroutine can yield on the
 * returned AsyncOperation.
 */
using UnityEngine;

namespace Vuforia.Internal.Permissions
{
    internal class IOSPermissionHandler : IIOSPermissionHandler
    {
        public bool HasPermissionGranted(UserAuthorization permission)
        {
            return Application.HasUserAuthorization(permission);
        }

        public AsyncOperation RequestPermission(UserAuthorization permission)
        {
            return Application.RequestUserAuthorization(permission);
        }
    }
}
