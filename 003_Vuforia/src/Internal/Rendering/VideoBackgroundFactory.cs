using System;
using UnityEngine;
using Vuforia.Internal.Utility;

namespace Vuforia.Internal.Rendering
{
    /// <summary>
    /// Provides methods to create objects relevant for background video rendering in Vuforia Engine
    /// </summary>
    internal class VideoBackgroundFactory : IVideoBackgroundFactory
    {
        /// <summary>
        /// Creates IVideoBackgroundRenderer instances
        /// </summary>
        /// <param name="vuCameraController"> The camera controller </param>
        /// <param name="shader"> The shader used for the video background material </param>
        /// <param name="cameraProvider"> Delegate to access a Camera component </param>
        /// <returns> IVideoBackgroundRenderer implementation </returns>
        public IVideoBackgroundRenderer CreateVideoBackgroundRenderer(IVuCameraController vuCameraController,
            Shader shader, Func<Camera> cameraProvider)
        {
            // Null when no shader is given; the renderer is still constructed with that null
            // material.
            var material = CreateVideoBackgroundMaterial(shader);

            return new VideoBackgroundRenderer(
                new VideoBackgroundTextureUpdater(vuCameraController),
                new VideoBackgroundBehaviourFactory(),
                material,
                cameraProvider);
        }

        /// <summary>
        /// Logs an error and returns null instead of throwing when the shader is missing.
        /// </summary>
        static Material CreateVideoBackgroundMaterial(Shader shader)
        {
            if (shader != null)
            {
                return new Material(shader);
            }

            Log.Error("Failed to create video background material because VideoBackgroundShader is not set.");

            return null;
        }
    }
}
