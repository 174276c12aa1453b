using System;

namespace Vuforia
{
    internal static class PixelFormatExtensions
    {
        /// <summary>
        /// Bytes per pixel of the first plane, read as one channel each. The YUV formats count
        /// their luminance plane only, so a copy of them gives a grayscale image.
        /// </summary>
        public static int GetChannelCount(PixelFormat pixelFormat)
        {
            switch (pixelFormat)
            {
                case PixelFormat.GRAYSCALE:
                case PixelFormat.NV12:
                case PixelFormat.NV21:
                case PixelFormat.YV12:
                case PixelFormat.YUV420P:
                    return 1;

                case PixelFormat.RGB565:
                case PixelFormat.YUYV:
                    return 2;

                case PixelFormat.RGB888:
                    return 3;

                case PixelFormat.RGBA8888:
                    return 4;

                default:
                    throw new ArgumentOutOfRangeException("pixelFormat", pixelFormat, null);
            }
        }
    }
}
