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
    }
}
