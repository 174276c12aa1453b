/*
 * Collects the result for each permission from Unity's Android callbacks and calls the finish
 * action once a result exists for every requested name. Set must come first, because it stores the
 * expected list and clears the earlier results. The requester also calls the grant handler
 * directly for permissions already held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Android;
using Vuforia.Internal.Utility;

namespace Vuforia.Internal.Permissions
{
    /// <summary>
    ///     Class to monitor progress of Android permission requests
    ///     Requests are complete when all permissions are either granted or denied
    /// </summary>
    internal class PermissionCallbacksAndroid
    {
        public PermissionCallbacks NativeCallbacks { get; }

        readonly Action<bool> mOnFinished;

        readonly Dictionary<string, bool> mReceivedPermissions =
            new Dictionary<string, bool>();

        /// <summary>
        /// Null until Set runs, and TryInvokeCallback reads it, so Set has to come before any
        /// result.
        /// </summary>
        List<string> mRequestedPermissions;

        public PermissionCallbacksAndroid(Action<bool> onFinished)
        {
            mOnFinished = onFinished;
            NativeCallbacks = new PermissionCallbacks();

            NativeCallbacks.PermissionDenied += OnPermissionDenied;
            NativeCallbacks.PermissionGranted += OnPermissionGranted;
            NativeCallbacks.PermissionDeniedAndDontAskAgain += OnPermissionDeniedAndDontAskAgain;
        }

        public void Set(string[] requestedPermissions)
        {
            mRequestedPermissions = requestedPermissions.ToList();
            mReceivedPermissions.Clear();
        }

        internal void OnPermissionDeniedAndDontAskAgain(string permissionName)
        {
            Log.Debug($"{permissionName} was denied and dont ask again");
            // Dictionary.Add throws if the same name reports twice before the next Set clears the
            // results.
            mReceivedPermissions.Add(permissionName, false);

            TryInvokeCallback();
        }

        internal void OnPermissionGranted(string permissionName)
        {
            Log.Debug($"{permissionName} was granted");
            mReceivedPermissions.Add(permissionName, true);

            TryInvokeCallback();
        }

        internal void OnPermissionDenied(string permissionName)
        {
            Log.Debug($"{permissionName} was denied");
            mReceivedPermissions.Add(permissionName, false);

            TryInvokeCallback();
        }

        void TryInvokeCallback()
        {
            // Looks at every received result, so one denial makes the outcome false. Example:
            // camera granted and microphone denied gives false.
            var allGranted = !mReceivedPermissions.ContainsValue(false);
            var receivedPermissions = mReceivedPermissions.Keys.ToList();
            // Extra received names don't block completion; only a requested name that is still
            // missing does.
            if (ContainsAllItems(receivedPermissions, mRequestedPermissions))
            {
                Log.Debug("all permissions received, invoking callback");
                mOnFinished?.Invoke(allGranted);
            }
        }

        bool ContainsAllItems<T>(IEnumerable<T> a, IEnumerable<T> b)
        {
            // True when b has no element that is absent from a. Except also ignores duplicates in
            // b.
            return !b.Except(a).Any();
        }
    }
}
