using System;

namespace Vuforia
{
    /// <summary>
    /// Describes an image buffer. The stride and the buffer sizes can exceed the visible width and
    /// height because of padding.
    /// </summary>
    struct VuImageInfo
    {
        public int width;
        public int height;
        public int stride;
        public int bufferWidth;
        public int bufferHeight;
        public int bufferSize;
        public VuImagePixelFormat format;
        public IntPtr buffer;
    }

    /// <summary>
    /// Colour formats run from 1 to 10. The depth formats sit apart, at 257 and 513.
    /// </summary>
    enum VuImagePixelFormat
    {
        UNKNOWN = 1,

        RGB565,

        RGB888,

        GRAYSCALE,

        RGBA8888,

        NV21,

        NV12,

        YV12,

        YUV420P,

        YUYV,

        DEPTH_METER_FLOAT32 = 257,

        DEPTH_CONFIDENCE_LMH_UINT8 = 513,
    }
}
