// Stand-in for Unity: WebCamTexture and WebCamDevice, the images of a webcam the host connects (Player.AddWebCamDevice).
using System.Linq;
using UnityEngine.Host;

namespace UnityEngine
{
    /// <summary>
    /// A connected webcam.
    /// </summary>
    public struct WebCamDevice
    {
        internal WebCamDevice(string name)
        {
            this.name = name;
        }

        public string name { get; }
    }

    /// <summary>
    /// The images of a webcam: while it plays, the texture holds the last image the webcam
    /// delivered (Player.PushWebCamImage), with its size.
    /// </summary>
    public sealed class WebCamTexture : Texture
    {
        #region CONSTRUCTION

        public WebCamTexture(string deviceName)
        {
            this.deviceName = deviceName;
        }

        #endregion // CONSTRUCTION



        #region PROPERTIES

        /// <summary>The webcams connected now.</summary>
        public static WebCamDevice[] devices
        {
            get { return Player.WebCams.Select(webCam => new WebCamDevice(webCam.Name)).ToArray(); }
        }

        public string deviceName { get; }

        public bool isPlaying { get; private set; }

        /// <summary>True in the frames where a new image arrived while the texture plays.</summary>
        public bool didUpdateThisFrame
        {
            get
            {
                WebCamFeed webCam = PlayingWebCam;
                return webCam != null && webCam.Frame == Player.FrameCount;
            }
        }

        /// <summary>The size of the webcam's image while the texture plays, 0 before the first image.</summary>
        public override int width
        {
            get { return PlayingWebCam?.Width ?? mWidth; }
        }

        public override int height
        {
            get { return PlayingWebCam?.Height ?? mHeight; }
        }

        WebCamFeed PlayingWebCam
        {
            get { return isPlaying ? Player.FindWebCam(deviceName) : null; }
        }

        #endregion // PROPERTIES



        #region PUBLIC_METHODS

        /// <summary>Starts the webcam; a webcam that is not connected logs an error and does not play.</summary>
        public void Play()
        {
            if (Player.FindWebCam(deviceName) == null)
            {
                Debug.LogError("Could not start the webcam '" + deviceName + "': it is not connected.");
                return;
            }
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        /// <summary>The pixels of the last image while the texture plays, rows from the bottom up; empty otherwise.</summary>
        public Color32[] GetPixels32()
        {
            Color32[] pixels = PlayingWebCam?.Pixels;
            return pixels != null ? (Color32[])pixels.Clone() : new Color32[0];
        }

        #endregion // PUBLIC_METHODS
    }
}
