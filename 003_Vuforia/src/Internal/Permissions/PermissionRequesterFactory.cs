/*
 * Builds the permission requester for the platform reported at runtime. On iOS it is a component
 * driven by a coroutine, on Android a requester driven by callbacks, and on UWP and every other
 * platform one that succeeds at once. Each of them passes the given finish action whether all
 * permissions were granted.
 */
using System;
using UnityEngine;
using Vuforia.Internal.Utility;
using Vuforia.Internal.Utility.Environment;
using Vuforia.Utility.ExtensionMethods;

namespace Vuforia.Internal.Permissions
{
    /// <summary>
    ///     This class will respond to Permission Requests, using the specified Permission request strategy
    /// </summary>
    internal class PermissionRequesterFactory : IPermissionRequesterFactory
    {
        public IPermissionRequester CreateRequester(Action<bool> onFinished, IPlatformEvaluator platformEvaluator)
        {
            switch (platformEvaluator.GetRuntimePlatform())
            {
                case VuforiaPlatform.IOS:
                    var permissionsObject = new GameObject("IOSPermissions");
                    var permissionRequester = permissionsObject.AddComponent<IOSPermissionRequester>();
                    // The component survives scene loads, so a request still in flight keeps
                    // running until the finish wrapper destroys its game object.
                    UnityEngine.Object.DontDestroyOnLoad(permissionRequester);
                    permissionRequester.Handler = new IOSPermissionHandler();
                    permissionRequester.OnFinished = allGranted =>
                    {
                        // The host object is destroyed before the result is forwarded, so an iOS
                        // requester serves a single completed request and a new one must be
                        // created for the next.
                        UnityEngine.Object.Destroy(permissionsObject);
                        onFinished?.InvokeWithExceptionHandling(allGranted);
                    };
                    return permissionRequester;
                case VuforiaPlatform.ANDROID:
                    return new AndroidPermissionRequester(onFinished, new AndroidPermissionHandler());
                case VuforiaPlatform.UWP:
                    return new EmptyPermissionRequester(onFinished);
                default:
                    return new EmptyPermissionRequester(onFinished);
            }
        }
    }
}
