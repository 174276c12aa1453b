using UnityEngine;
using Vuforia.Internal.Utility;

namespace Vuforia
{
    /// <summary>
    /// A webcam seen through Unity's WebCamTexture.
    /// </summary>
    internal class WebCamTexAdaptor : IWebCamTexAdaptor
    {
        readonly WebCamTexture mWebCamTexture;

        /// <summary>
        /// The device is opened at the resolution it chooses; the profile adds no setting to that.
        /// </summary>
        public WebCamTexAdaptor(string deviceName, WebCamProfile.ProfileData profileData)
        {
            mWebCamTexture = new WebCamTexture(deviceName);
        }

        public bool DidUpdateThisFrame => mWebCamTexture.didUpdateThisFrame;

        public bool IsPlaying => mWebCamTexture.isPlaying;

        public Texture Texture => mWebCamTexture;

        public void Play()
        {
            mWebCamTexture.Play();
        }

        public void Stop()
        {
            mWebCamTexture.Stop();
        }

        /// <summary>
        /// Warns when the application may not use the webcam, which then delivers no images.
        /// </summary>
        public void CheckPermissions()
        {
            if (!Application.HasUserAuthorization(UserAuthorization.WebCam))
            {
                Log.Warning($"The application has no permission to use the webcam '{mWebCamTexture.deviceName}'.");
            }
        }
    }
}
