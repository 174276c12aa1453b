/*
 * Declares a disposable, named guide view that holds camera intrinsics, an image, a flag for
 * whether that image is outdated, and a pose that can be set.
 */
using System;

namespace Vuforia
{
    internal interface IVuGuideView : IDisposable
    {
        string Name { get; }
        IVuCameraIntrinsics CameraIntrinsics { get; }
        VuMatrix44F Pose { get; }
        IVuImage Image { get; }
        bool IsImageOutdated { get; }

        bool SetPose(VuMatrix44F pose);
    }
}
