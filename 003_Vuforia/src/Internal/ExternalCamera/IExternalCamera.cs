using System;

namespace Vuforia.Internal.ExternalCamera
{
    /// <summary>
    /// A camera outside the native engine that feeds it frames (webcam, simulator, AR Foundation).
    /// </summary>
    internal interface IExternalCamera : IDisposable
    {
        /// <summary>
        /// Starts the camera and calls initOnCameraReady once it delivers frames, which creates the
        /// engine. Returns false when the camera cannot be started.
        /// </summary>
        bool Init(Func<bool> initOnCameraReady);
    }
}
