using System.Collections.Generic;
using UnityEngine;

namespace Vuforia.Internal.Rendering
{
    /// <summary>
    /// Copies the camera images of each frame into the textures of the video background material.
    /// </summary>
    internal interface IVideoBackgroundTextureUpdater
    {
        Texture VideoBackgroundTexture { get; }

        void Update(IList<Image> images);

        /// <summary>
        /// Creates the textures for the active video mode and binds them to the material.
        /// </summary>
        void Init(Material vbMaterial, Camera arCamera);

        void Deinit();
    }
}
