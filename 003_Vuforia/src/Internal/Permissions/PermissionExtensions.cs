/*
 * Maps the SDK's permission values to each platform's own identifiers.
 */
using UnityEngine;

namespace Vuforia.Internal.Permissions
{
    internal static class PermissionExtensions
    {
        public static UserAuthorization ToIosPermission(this Permission permission)
        {
            switch (permission)
            {
                case Permission.Microphone:
                    return UserAuthorization.Microphone;
                default:
                    // Any value other than Microphone, Camera included, maps to webcam
                    // authorization.
                    return UserAuthorization.WebCam;
            }
        }

        public static string ToAndroidPermission(this Permission permission)
        {
            switch (permission)
            {
                case Permission.Camera:
                    return UnityEngine.Android.Permission.Camera;
                case Permission.Microphone:
                    return UnityEngine.Android.Permission.Microphone;
                default:
                    // Values with no Android counterpart map to an empty string.
                    return string.Empty;
            }
        }
    }
}
