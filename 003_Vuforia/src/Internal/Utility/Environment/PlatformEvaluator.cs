/*
 * Maps the running Unity platform to a VuforiaPlatform value, checking iOS, then Android, then the
 * Windows runtime test, and falling back to OTHER for anything else.
 */
using UnityEngine;

namespace Vuforia.Internal.Utility.Environment
{
    internal class PlatformEvaluator : IPlatformEvaluator
    {
        public VuforiaPlatform GetRuntimePlatform()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
                return VuforiaPlatform.IOS;
            if (Application.platform == RuntimePlatform.Android)
                return VuforiaPlatform.ANDROID;
            if (VuforiaRuntimeUtilities.IsWSARuntime())
                return VuforiaPlatform.UWP;

            return VuforiaPlatform.OTHER;
        }
    }
}
