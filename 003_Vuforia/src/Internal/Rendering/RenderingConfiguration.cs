/*
 * Reports whether a native camera pixel format can be drawn by the command-buffer rendering path,
 * by checking it against a fixed set.
 */
using System.Collections.Generic;

namespace Vuforia.Internal.Rendering
{
    internal static class RenderingConfiguration
    {
        /// <summary>
        /// Holds the same eight formats that TextureDefinitionsProvider has texture layouts for.
        /// </summary>
        static readonly HashSet<PixelFormat> sCommandBufferSupportedPixelFormats = new ()
        {
            PixelFormat.GRAYSCALE,
            PixelFormat.NV12,
            PixelFormat.NV21,
            PixelFormat.RGB565,
            PixelFormat.RGB888,
            PixelFormat.RGBA8888,
            PixelFormat.YUV420P,
            PixelFormat.YV12
        };

        public static bool IsTextureFormatSupportedByCommandBuffer(PixelFormat pixelFormat)
        {
            return sCommandBufferSupportedPixelFormats.Contains(pixelFormat);
        }
    }
}
