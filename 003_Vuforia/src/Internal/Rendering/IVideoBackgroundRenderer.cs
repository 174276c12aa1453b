using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia.Internal.Rendering
{
    /// <summary>
    /// Draws the camera image behind the scene content. The engine starts, pauses, resumes and
    /// stops it with its own lifecycle and feeds it the camera images and projection of each frame.
    /// </summary>
    internal interface IVideoBackgroundRenderer : IDisposable
    {
        /// <summary>
        /// Raised after the video background has been set up anew, on Start and on a changed
        /// camera configuration.
        /// </summary>
        event Action OnVideoBackgroundChanged;

        /// <summary>
        /// The material the camera image is drawn with.
        /// </summary>
        Material Material { get; set; }

        /// <summary>
        /// The texture holding the video background of the current frame; null while nothing is
        /// rendered.
        /// </summary>
        Texture VideoBackgroundTexture { get; }

        void UpdateVideoBackgroundTextures(IList<Image> cameraFrameImages);

        void UpdateVideoBackgroundMesh(Matrix4x4 projectionMatrix, Matrix4x4 vbProjectionMatrix, Vector2 fovRads);

        /// <summary>
        /// Rebuilds the mesh and textures for a changed camera configuration.
        /// </summary>
        void OnConfigurationChanged();

        void Start();

        void Pause();

        void Resume();

        void Stop();
    }
}
