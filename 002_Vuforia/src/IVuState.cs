/*
 * Declares the disposable state returned by IVuEngine.AcquireLatestState. It holds the observation
 * list, a HasCameraFrame flag beside the camera frame, the camera intrinsics and the render state.
 */
using System;
using System.Collections.Generic;

namespace Vuforia
{
    internal interface IVuState : IDisposable
    {
        IList<IVuObservation> Observations { get; }

        bool HasCameraFrame { get; }
        IVuCameraFrame CameraFrame { get; }
        IVuCameraIntrinsics CameraIntrinsics { get; }

        IVuRenderState RenderState { get; }
    }
}
