/*
 * Turns the requested permissions into Android permission strings, then either reports them all as
 * granted at once or asks the platform for them. The callbacks object gets the full list before
 * either path runs. Its finish action therefore fires only after every translated permission has a
 * result.
 */
using System;
using System.Linq;
using Vuforia.Internal.Utility;
using Vuforia.Internal.Utility.ExtensionMethods;

namespace Vuforia.Internal.Permissions
{
    internal class AndroidPermissionRequester : IPermissionRequester
    {
        readonly PermissionCallbacksAndroid mPermissionCallbacks;

        readonly IAndroidPermissionHandler mHandler;

        public AndroidPermissionRequester(Action<bool> onFinished, IAndroidPermissionHandler handler)
        {
            mHandler = handler;
            mPermissionCallbacks = new PermissionCallbacksAndroid(onFinished);
        }

        public void Request(Permission[] permissions)
        {
            var androidPermissions = permissions
                                     .Select(p => p.ToAndroidPermission()).ToArray();

            mPermissionCallbacks.Set(androidPermissions);

            // When every permission is already held, each one is passed straight to the grant
            // handler, so the finish action gets true and no dialog is shown.
            if (androidPermissions.All(mHandler.HasPermissionGranted))
            {
                androidPermissions.ForEach(mPermissionCallbacks.OnPermissionGranted);
                return;
            }

            Log.Info($"Requesting permissions: {string.Join(", ", androidPermissions)}");
            mHandler.RequestPermissions(androidPermissions, mPermissionCallbacks.NativeCallbacks);
        }
    }
}
