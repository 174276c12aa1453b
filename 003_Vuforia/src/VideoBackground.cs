using System;
using UnityEngine;
using Vuforia.Internal.Rendering;
using Vuforia.Utility.ExtensionMethods;

namespace Vuforia
{
    /// <summary>
    /// Provides access to the video background when using a video see-through
    /// device (such as a camera).
    /// </summary>
    public class VideoBackground
    {
        readonly IVideoBackgroundRenderer mVideoBackgroundRenderer;

        internal VideoBackground(IVideoBackgroundRenderer videoBackgroundRenderer)
        {
            mVideoBackgroundRenderer = videoBackgroundRenderer;
            // The event is forwarded from the renderer, so subscribers to this class hear about
            // changes without having access to the renderer.
            mVideoBackgroundRenderer.OnVideoBackgroundChanged += VideoBackgroundChanged;
        }

        /// <summary>
        /// Indicates if the video background has changed.
        /// </summary>
        public event Action OnVideoBackgroundChanged;

        /// <summary>
        /// Start rendering of the video background.
        /// </summary>
        public void StartVideoBackgroundRendering()
        {
            mVideoBackgroundRenderer.Start();
        }

        /// <summary>
        /// Stop rendering of the video background.
        /// </summary>
        public void StopVideoBackgroundRendering()
        {
            mVideoBackgroundRenderer.Stop();
        }

        /// <summary>
        /// Sets the material for rendering the video background imagery coming
        /// from the device. If the video background shader is used, please make
        /// sure that the material is set after 'Vuforia.OnVuforiaStarted'.
        /// </summary>
        public void SetVideoBackgroundMaterial(Material mat)
        {
            mVideoBackgroundRenderer.Material = mat;
        }

        /// <summary>
        /// Unity Texture representing the Vuforia video background for the
        /// current frame. 
        /// Null will be returned if video reality is disabled, if Vuforia is not
        /// initialized or if the video background is not enabled.
        /// </summary>
        public Texture VideoBackgroundTexture =>
            mVideoBackgroundRenderer.VideoBackgroundTexture;

        void VideoBackgroundChanged()
        {
            // Exceptions thrown by subscribers are handled here so they cannot escape into the
            // renderer's event dispatch.
            OnVideoBackgroundChanged?.InvokeWithExceptionHandling();
        }
    }
}
