/*
 * Implements ICameraControllerFactory by building a CameraController from the given arguments
 * unchanged; isUsingARFoundation is false when a caller leaves it out.
 */
using System;

namespace Vuforia.Internal.Core
{
    internal class CameraControllerFactory : ICameraControllerFactory
    {
        public ICameraController Create(IVuCameraController vuCameraController, IDeviceInfo deviceInfo,
            Action onVideoBackgroundChangedAction, bool isUsingARFoundation = false)
        {
            return new CameraController(vuCameraController, deviceInfo, onVideoBackgroundChangedAction,
                isUsingARFoundation);
        }
    }
}
