/*
 * Immutable camera mode made of width, height, frame rate and pixel format, laid out sequentially
 * with 1-byte packing so the fields follow in declared order with no padding between them.
 */
using System.Runtime.InteropServices;

namespace Vuforia
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DriverCameraMode
    {
        public readonly int Width;
        public readonly int Height;
        public readonly int Fps;
        public readonly DriverPixelFormat Format;

        public DriverCameraMode(int width, int height, int fps, DriverPixelFormat format)
        {
            Width = width;
            Height = height;
            Fps = fps;
            Format = format;
        }
    }
}
