using UnityEngine;

namespace Vuforia.Internal.Permissions
{
    /// <summary>
    /// iOS's authorisation calls, behind an interface so they can be replaced.
    /// </summary>
    internal interface IIOSPermissionHandler
    {
        bool HasPermissionGranted(UserAuthorization permission);

        AsyncOperation RequestPermission(UserAuthorization permission);
    }
}
