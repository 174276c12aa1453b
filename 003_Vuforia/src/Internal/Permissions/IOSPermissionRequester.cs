using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vuforia.Internal.Utility;
using Vuforia.Internal.Utility.ExtensionMethods;
using Vuforia.Utility.ExtensionMethods;

namespace Vuforia.Internal.Permissions
{
    /// <summary>
    ///     Component to request permissions at runtime on iOS platform
    ///     Monitors progress of individual permission requests
    ///     Requests are complete when all results have been determined
    /// </summary>
    internal class IOSPermissionRequester : MonoBehaviour, IPermissionRequester
    {
        /// <summary>
        /// Both collections are emptied in Finish and before each new request, so results never
        /// carry over.
        /// </summary>
        readonly Dictionary<UserAuthorization, bool> mPermissionResults =
            new Dictionary<UserAuthorization, bool>();

        readonly HashSet<UserAuthorization> mPermissionsToRequest =
            new HashSet<UserAuthorization>();

        Coroutine mRoutine;

        public Action<bool> OnFinished { get; set; }

        public IIOSPermissionHandler Handler { get; set; }

        void Finish()
        {
            if (mRoutine != null)
            {
                StopCoroutine(mRoutine);
                mRoutine = null;
            }

            var allGranted = mPermissionResults.All(p => p.Value);
            mPermissionResults.Clear();
            mPermissionsToRequest.Clear();

            OnFinished?.InvokeWithExceptionHandling(allGranted);
        }

        bool IsRequestInProgress()
        {
            return mRoutine != null;
        }

        void Clean()
        {
            mPermissionResults.Clear();
            mPermissionsToRequest.Clear();
        }

        /// <summary>
        /// Only one request runs at a time; a second call while the coroutine runs is logged and
        /// dropped, and its caller never gets a callback.
        /// </summary>
        public void Request(Permission[] vuforiaPermissions)
        {
            if (IsRequestInProgress())
            {
                Log.Warning(
                    "Cannot process request to call for permission, because another request is currently in progress");
                return;
            }

            Clean();

            // Several Vuforia permissions can map to the same iOS authorisation; the set asks for
            // it only once.
            vuforiaPermissions
                .ForEach(p =>
                {
                    mPermissionsToRequest.Add(p.ToIosPermission());
                });

            mRoutine = StartCoroutine(RequestPermissions());
        }

        IEnumerator RequestPermissions()
        {
            foreach (var permission in mPermissionsToRequest)
            {
                yield return RequestPermissionInternal(permission);
                // Blocks until a result for this permission is stored, so requests run one after
                // another.
                yield return new WaitUntil(() => mPermissionResults.ContainsKey(permission));
            }

            Finish();
        }

        IEnumerator RequestPermissionInternal(UserAuthorization permission)
        {
            var isGranted = Handler.HasPermissionGranted(permission);
            if (!isGranted)
            {
                yield return Handler.RequestPermission(permission);

                // RequestPermission has no indication of when it is finished
                // to work-around this we poll the permission after the request has been made
                // from experiments running the HasPermissionGranted method immediately after a request is made sometimes returned
                // the incorrect result until a small delay has been introduced. So it appears that the request is kicked off
                // partially asynchronously and then block until permission is determined.
                yield return new WaitForSeconds(0.25f);
                isGranted = Handler.HasPermissionGranted(permission);
            }
            else
            {
                Log.Debug("Permission " + permission + " already granted, no need to request again");
            }

            OnPermissionRequestComplete(permission, isGranted);
        }

        void OnPermissionRequestComplete(UserAuthorization permission, bool isGranted)
        {
            // Add throws on a duplicate, which the set of permissions to request prevents.
            mPermissionResults.Add(permission, isGranted);

            if (isGranted)
            {
                Log.Debug("Permission " + permission + " granted");
                return;
            }

            Log.Debug("Permission " + permission + " denied");
        }
    }
}
