/*
 * Converts pixel formats between the engine's VuImagePixelFormat, the public PixelFormat, the
 * driver's DriverPixelFormat and Unity's TextureFormat, and gives the bytes per pixel of engine
 * formats. Most conversions throw ArgumentOutOfRangeException for a format they do not list; only
 * the TextureFormat conversion returns UNKNOWN instead. An engine format reaches a TextureFormat
 * by way of PixelFormat, so it must be mappable at both steps.
 */
using System;
using UnityEngine;
using Vuforia.Utility.ExtensionMethods;

namespace Vuforia
{
    /// <summary>
    /// Maps pixel formats between the engine, the public API, the drivers and Unity's textures.
    /// The enums are mapped by name, never cast.
    /// </summary>
    internal static class ImageFormatExtensionMethods
    {
        /// <summary>
        /// Planar YUV formats map to the format of their full-size luma plane, as in the video
        /// background's texture definitions.
        /// </summary>
        public static TextureFormat ToTextureFormat(this PixelFormat format)
        {
            switch (format)
            {
                case PixelFormat.RGB565:
                    return TextureFormat.RGB565;
                case PixelFormat.RGB888:
                    return TextureFormat.RGB24;
                case PixelFormat.GRAYSCALE:
                    // Grayscale maps to Alpha8, which Unity stores in the alpha channel rather
                    // than red.
                    return TextureFormat.Alpha8;
                case PixelFormat.RGBA8888:
                    return TextureFormat.RGBA32;
                case PixelFormat.NV21:
                case PixelFormat.NV12:
                case PixelFormat.YV12:
                case PixelFormat.YUV420P:
                    // For example, a 640x480 NV21 frame gives a 640x480 R8 texture holding its Y
                    // plane only.
                    return TextureFormat.R8;
                case PixelFormat.YUYV:
                    // YUYV packs two bytes per pixel, so it maps to the two-channel RG16.
                    return TextureFormat.RG16;
                // UNKNOWN_FORMAT also lands here and throws.
                default:
                    throw new ArgumentOutOfRangeException(nameof(format), format, null);
            }
        }

        public static TextureFormat ToTextureFormat(this VuImagePixelFormat format)
        {
            // Goes through PixelFormat, so it throws wherever either step has no mapping.
            return format.ToPixelFormat().ToTextureFormat();
        }

        /// <summary>
        /// Texture formats the engine has no pixel format for give UNKNOWN, which callers check.
        /// </summary>
        public static VuImagePixelFormat ToVuImagePixelFormat(this TextureFormat format)
        {
            switch (format)
            {
                case TextureFormat.RGB565:
                    return VuImagePixelFormat.RGB565;
                case TextureFormat.RGB24:
                    return VuImagePixelFormat.RGB888;
                case TextureFormat.Alpha8:
                // Both one-byte formats map to GRAYSCALE, and GRAYSCALE maps back only to Alpha8,
                // so an R8 texture does not come back as R8.
                case TextureFormat.R8:
                    return VuImagePixelFormat.GRAYSCALE;
                case TextureFormat.RGBA32:
                    return VuImagePixelFormat.RGBA8888;
                default:
                    // Any texture format not listed, such as ARGB32 or BGRA32, becomes UNKNOWN.
                    return VuImagePixelFormat.UNKNOWN;
            }
        }

        public static VuImagePixelFormat ToVuImagePixelFormat(this PixelFormat format)
        {
            switch (format)
            {
                // Unlike ToTextureFormat, this accepts UNKNOWN_FORMAT and maps it to UNKNOWN.
                case PixelFormat.UNKNOWN_FORMAT:
                    return VuImagePixelFormat.UNKNOWN;
                case PixelFormat.RGB565:
                    return VuImagePixelFormat.RGB565;
                case PixelFormat.RGB888:
                    return VuImagePixelFormat.RGB888;
                case PixelFormat.GRAYSCALE:
                    return VuImagePixelFormat.GRAYSCALE;
                case PixelFormat.RGBA8888:
                    return VuImagePixelFormat.RGBA8888;
                case PixelFormat.NV21:
                    return VuImagePixelFormat.NV21;
                case PixelFormat.NV12:
                    return VuImagePixelFormat.NV12;
                case PixelFormat.YV12:
                    return VuImagePixelFormat.YV12;
                case PixelFormat.YUV420P:
                    return VuImagePixelFormat.YUV420P;
                case PixelFormat.YUYV:
                    return VuImagePixelFormat.YUYV;
                // Any other PixelFormat value throws.
                default:
                    throw new ArgumentOutOfRangeException(nameof(format), format, null);
            }
        }

        public static VuImagePixelFormat ToVuImagePixelFormat(this DriverPixelFormat format)
        {
            // Only these six driver formats map; YV12, YUV420P and any other value throw.
            switch (format)
            {
                case DriverPixelFormat.UNKNOWN:
                    return VuImagePixelFormat.UNKNOWN;
                case DriverPixelFormat.YUYV:
                    return VuImagePixelFormat.YUYV;
                case DriverPixelFormat.NV12:
                    return VuImagePixelFormat.NV12;
                case DriverPixelFormat.NV21:
                    return VuImagePixelFormat.NV21;
                case DriverPixelFormat.RGB888:
                    return VuImagePixelFormat.RGB888;
                case DriverPixelFormat.RGBA8888:
                    return VuImagePixelFormat.RGBA8888;
                default:
                    throw new ArgumentOutOfRangeException(nameof(format), format, null);
            }
        }

        /// <summary>
        /// Only formats that store a whole number of bytes per pixel in one plane have a size; planar
        /// YUV formats count their full-size luma plane, as ToTextureFormat does.
        /// </summary>
        public static int GetBytesPerPixel(this VuImagePixelFormat format)
        {
            switch (format)
            {
                case VuImagePixelFormat.GRAYSCALE:
                // Depth confidence counts as one byte per pixel, like grayscale.
                case VuImagePixelFormat.DEPTH_CONFIDENCE_LMH_UINT8:
                case VuImagePixelFormat.NV21:
                case VuImagePixelFormat.NV12:
                case VuImagePixelFormat.YV12:
                case VuImagePixelFormat.YUV420P:
                    // Planar YUV counts only its luma: a 640-pixel-wide NV12 row takes 640 bytes,
                    // and the chroma planes are not included.
                    return 1;
                case VuImagePixelFormat.RGB565:
                case VuImagePixelFormat.YUYV:
                    return 2;
                case VuImagePixelFormat.RGB888:
                    return 3;
                case VuImagePixelFormat.RGBA8888:
                // Float depth counts four bytes, the size of a float.
                case VuImagePixelFormat.DEPTH_METER_FLOAT32:
                    return 4;
                // UNKNOWN and any other unlisted format throw.
                default:
                    throw new ArgumentOutOfRangeException(nameof(format), format, null);
            }
        }
    }
}
