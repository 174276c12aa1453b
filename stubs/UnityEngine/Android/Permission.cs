// Stand-in for Unity: UnityEngine.Android's runtime permissions, answered by the host.
using System;
using UnityEngine.Host;

namespace UnityEngine.Android
{
    /// <summary>
    /// Android runtime permissions. The host's answers are set with Player.SetPermission (granted
    /// unless denied there); only an Android player asks anything.
    /// </summary>
    public struct Permission
    {
        public const string Camera = "android.permission.CAMERA";
        public const string Microphone = "android.permission.RECORD_AUDIO";

        public static bool HasUserAuthorizedPermission(string permission)
        {
            return Player.IsGranted(permission);
        }

        /// <summary>
        /// On Android, reports each permission through the callbacks, granted or denied as the
        /// host answered; on another platform nothing is asked and no callback comes.
        /// </summary>
        public static void RequestUserPermissions(string[] permissions, PermissionCallbacks callbacks)
        {
            if (Application.platform != RuntimePlatform.Android || callbacks == null)
            {
                return;
            }
            foreach (string permission in permissions)
            {
                if (Player.IsGranted(permission))
                {
                    callbacks.RaiseGranted(permission);
                }
                else
                {
                    callbacks.RaiseDenied(permission);
                }
            }
        }
    }

    /// <summary>
    /// The answers to a permission request, one call per permission.
    /// </summary>
    public class PermissionCallbacks
    {
        public event Action<string> PermissionGranted;
        public event Action<string> PermissionDenied;
        public event Action<string> PermissionDeniedAndDontAskAgain;

        internal void RaiseGranted(string permission)
        {
            PermissionGranted?.Invoke(permission);
        }

        /// <summary>
        /// A denial; with no handler for it, the "don't ask again" handler hears it, as Unity does.
        /// </summary>
        internal void RaiseDenied(string permission)
        {
            if (PermissionDenied != null)
            {
                PermissionDenied(permission);
            }
            else
            {
                PermissionDeniedAndDontAskAgain?.Invoke(permission);
            }
        }
    }
}
