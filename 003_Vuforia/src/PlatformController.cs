#if WINDOWS_10
using System;
using Vuforia.Utility.ExtensionMethods;

namespace Vuforia
{
    internal class PlatformController : IPlatformController
    {
        private readonly IVuPlatformController mVuPlatformController;

        public PlatformController(IVuPlatformController vuPlatformController)
        {
            mVuPlatformController = vuPlatformController;
        }

        public bool SetViewOrientation(VuViewOrientation orientation)
        {
            return mVuPlatformController.SetViewOrientation(orientation);
        }

        public FusionProviderType GetFusionProviderType()
        {
            return mVuPlatformController.FusionProviderType.ToFusionProviderType();
        }

        public bool SetHolographicAppCoordinateSystem(IntPtr appSpecifiedCS)
        {
            return mVuPlatformController.SetHolographicAppCoordinateSystem(appSpecifiedCS);
        }

        public bool SetHolographicAppCoordinateSystemFromIUnknown(IntPtr appSpecifiedCSIUnknown)
        {
            return mVuPlatformController.SetHolographicAppCoordinateSystemFromIUnknown(appSpecifiedCSIUnknown);
        }
    }
}
#endif
