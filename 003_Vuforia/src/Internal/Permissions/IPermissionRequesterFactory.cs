using System;
using Vuforia.Internal.Utility.Environment;

namespace Vuforia.Internal.Permissions
{
    internal interface IPermissionRequesterFactory
    {
        /// <summary>
        /// The requester for the platform the evaluator reports; onFinished gets true when every
        /// permission was granted.
        /// </summary>
        IPermissionRequester CreateRequester(Action<bool> onFinished, IPlatformEvaluator platformEvaluator);
    }
}
