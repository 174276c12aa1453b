/*
 * Declares a disposable image that exposes its info struct, along with width, height and pixel
 * format as separate properties.
 */
using System;

namespace Vuforia
{
    internal interface IVuImage : IDisposable
    {
        VuImageInfo ImageInfo { get; }
        int Width { get; }
        int Height { get; }
        VuImagePixelFormat PixelFormat { get; }
    }
}
