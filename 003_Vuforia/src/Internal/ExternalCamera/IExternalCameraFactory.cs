using Vuforia.Internal.Core;

namespace Vuforia.Internal.ExternalCamera
{
    internal interface IExternalCameraFactory
    {
        /// <summary>
        /// The camera the current scene and play mode need.
        /// </summary>
        IExternalCamera CreateExternalCamera(IEngine engine);

        /// <summary>
        /// A monitor that re-initializes the engine when a loaded scene needs another camera.
        /// </summary>
        ExternalCameraMonitor CreateExternalCameraMonitor(IEngine engine);
    }
}
