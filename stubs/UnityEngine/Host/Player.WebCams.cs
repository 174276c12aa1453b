// Stand-in for Unity: the host's part, the webcams connected to the device and the images they deliver.
using System;
using System.Collections.Generic;

namespace UnityEngine.Host
{
    /// <summary>
    /// The webcams the host connects, which WebCamTexture.devices lists and a playing
    /// WebCamTexture reads. Reset disconnects them all.
    /// </summary>
    public static partial class Player
    {
        static readonly List<WebCamFeed> sWebCams = new List<WebCamFeed>();

        #region PUBLIC_METHODS

        /// <summary>Connects a webcam; it delivers no image until PushWebCamImage.</summary>
        public static void AddWebCamDevice(string name)
        {
            if (FindWebCam(name) == null)
            {
                sWebCams.Add(new WebCamFeed(name));
            }
        }

        /// <summary>
        /// Delivers an image of width x height pixels, rows from the bottom up, from the webcam. An
        /// image pushed between frames arrives in the next frame.
        /// </summary>
        public static void PushWebCamImage(string name, int width, int height, Color32[] pixels)
        {
            WebCamFeed webCam = FindWebCam(name);
            if (webCam == null)
            {
                throw new ArgumentException("No webcam named '" + name + "' is connected.", nameof(name));
            }
            if (pixels == null || pixels.Length != width * height)
            {
                throw new ArgumentException("The image must have width x height pixels.", nameof(pixels));
            }
            webCam.Width = width;
            webCam.Height = height;
            webCam.Pixels = (Color32[])pixels.Clone();
            webCam.Frame = FrameCount + 1;
        }

        #endregion // PUBLIC_METHODS

        #region INTERNAL_METHODS

        internal static List<WebCamFeed> WebCams => sWebCams;

        internal static WebCamFeed FindWebCam(string name)
        {
            return sWebCams.Find(webCam => webCam.Name == name);
        }

        #endregion // INTERNAL_METHODS
    }

    /// <summary>
    /// A connected webcam and the last image it delivered, with the frame it arrived in.
    /// </summary>
    internal sealed class WebCamFeed
    {
        public WebCamFeed(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public int Width { get; set; }

        public int Height { get; set; }

        public Color32[] Pixels { get; set; }

        public int Frame { get; set; } = -1;
    }
}
