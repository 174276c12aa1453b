using System;

namespace Vuforia
{
    /// <summary>
    /// Platform settings; the platform type is null when there is no platform fusion provider.
    /// </summary>
    internal interface IVuPlatformController
    {
        VuFusionProviderType FusionProviderType { get; }

        Nullable<VuFusionProviderPlatformType> FusionProviderPlatformType { get; }

        bool SetViewOrientation(VuViewOrientation orientation);

        /// <summary>
        /// Holographic devices only: the app's coordinate system, given directly or as an IUnknown.
        /// </summary>
        bool SetHolographicAppCoordinateSystem(IntPtr appSpecifiedCS);
        bool SetHolographicAppCoordinateSystemFromIUnknown(IntPtr appSpecifiedCSIUnknown);
    }
}
