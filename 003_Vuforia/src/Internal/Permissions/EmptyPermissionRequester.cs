/*
 * Used where no runtime prompt is needed: every request at once reports success to the callback,
 * if one was given.
 */
using System;

namespace Vuforia.Internal.Permissions
{
    internal class EmptyPermissionRequester : IPermissionRequester
    {
        readonly Action<bool> mCallback;

        public EmptyPermissionRequester(Action<bool> callback)
        {
            mCallback = callback;
        }

        public void Request(Permission[] permissions)
        {
            mCallback?.Invoke(true);
        }
    }
}
