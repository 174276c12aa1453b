using System;
using UnityEngine;

namespace Vuforia.Internal.Rendering
{
    internal interface IVideoBackgroundFactory
    {
        /// <summary>
        /// The camera is given as a delegate, so it is read only when the renderer needs it.
        /// </summary>
        IVideoBackgroundRenderer CreateVideoBackgroundRenderer(IVuCameraController vuCameraController,
            Shader shader, Func<Camera> cameraProvider);
    }
}
