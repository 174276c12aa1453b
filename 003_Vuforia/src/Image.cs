using UnityEngine;
using System;
using System.Runtime.InteropServices;
using Vuforia.Internal.Utility;
using Vuforia.Utility.ExtensionMethods;

namespace Vuforia
{
    /// <summary>
    /// Represents an image that contains raw pixel information.
    /// </summary>
    public class Image
    {
        /// <summary>
        /// Points to memory owned by the native image; this class never frees it, so it is only
        /// valid while the source image lives.
        /// </summary>
        readonly IntPtr mData;
        byte[] mDataArray;

        /// <summary>
        /// Width and Height describe the visible image, while the buffer dimensions and size
        /// include any padding.
        /// </summary>
        internal Image(IVuImage vuImage)
        {
            var imageInfo = vuImage.ImageInfo;
            Description = new ImageDescription(
                vuImage.Width, vuImage.Height,
                imageInfo.stride,
                imageInfo.bufferWidth, imageInfo.bufferHeight,
                vuImage.PixelFormat.ToPixelFormat(),
                imageInfo.bufferSize
            );
            mData = imageInfo.buffer;
        }

        public Image(ImageDescription description, IntPtr data)
        {
            Description = description;
            mData = data;
        }

        /// <summary>
        /// Only the description is replaced; the data pointer and any cached Pixels array are kept,
        /// so Pixels may still hold the old size.
        /// </summary>
        public void Resize(ImageDescription description)
        {
            Description = description;
        }

        /// <summary>
        /// Description of Image
        /// </summary>
        public ImageDescription Description { get; private set; }

        /// <summary>
        /// Width of the image in pixels.
        /// </summary>
        public int Width { get { return Description.Width; } }

        /// <summary>
        /// Height of the image in pixels.
        /// </summary>
        public int Height { get { return Description.Height; } }

        /// <summary>
        /// Number of pixels matching one row of the buffer.
        /// </summary>
        public int Stride { get { return Description.Stride; } }

        /// <summary>
        /// Width in pixels of the buffer.
        /// </summary>
        public int BufferWidth { get { return Description.BufferWidth; } }

        /// <summary>
        /// Height in pixels of the buffer.
        /// </summary>
        public int BufferHeight { get { return Description.BufferHeight; } }

        /// <summary>
        /// Pixel format of the image and buffer.
        /// </summary>
        public PixelFormat PixelFormat { get { return Description.PixelFormat; } }

        /// <summary>
        /// Pointer to the pixel data as an array of bytes. The buffer
        /// may be larger than the mapped image and the easiest access
        /// to the pixels is through the Pixels accessor.
        /// </summary>
        public IntPtr PixelBufferPtr { get { return mData; } }

        /// <summary>
        /// Array containing the pixel data of the image including padding.
        /// The padding values in the array are unspecified.
        /// The stride and buffer size values should be used to iterate over the pixels.
        /// Only supported on Android and iOS.
        /// </summary>
        public byte[] Pixels
        {
            get
            {
                // Copied lazily and only once; later changes to the native buffer are not
                // reflected in the cached array.
                if (mDataArray == null)
                {
                    int bufferSize = Description.BufferSize;
                    mDataArray = new byte[bufferSize];
                    // Copies BufferSize bytes, including row padding, so index math must use the
                    // stride, not the width.
                    Marshal.Copy(mData, mDataArray, 0, bufferSize);
                }

                return mDataArray;
            }
        }

        /// <summary>
        /// Returns true if the image resource has not been initialized.
        /// </summary>
        public static bool IsNullOrEmpty(Image image)
        {
            // A zero data pointer or any zero dimension counts as empty, even when the object
            // itself is not null.
            return !(image != null &&
                     image.Width > 0 && image.Height > 0 &&
                     image.BufferWidth > 0 && image.BufferHeight > 0 &&
                     image.mData != IntPtr.Zero);
        }

        /// <summary>
        /// Copies the pixels from the buffer of this image to the supplied <c>Texture2D</c>.
        /// </summary>
        public void CopyBufferToTexture(Texture2D texture)
        {
            // Texture dimensions need to be same as image's buffer dimensions
            ResizeTexture(texture, Description.BufferWidth, Description.BufferHeight,
                          Description.PixelFormat.ToTextureFormat());

            // This is only an error if the texture has dimensions. The Unity Editor
            // may temporarily set texture values to zero at times, so this prevents some
            // log spam in the editor.
            if (texture.width > 0 && texture.height > 0)
            {
                texture.LoadRawTextureData(mData, Description.BufferSize);
                texture.Apply();
            }
        }

        /// <summary>
        /// Copies the pixels of this image and converts them to be suitable for a <c>Texture2D</c>.
        /// </summary>
        public void CopyToTexture(Texture2D texture2D)
        {
            CopyToTexture(texture2D, true);
        }

        /// <summary>
        /// Copies the pixels of this image and converts them to be suitable for a <c>Texture2D</c>.
        /// </summary>
        public void CopyToTexture(Texture2D texture2D, bool flipY)
        {
            if (VuforiaRuntimeUtilities.IsSimulatorPlayMode())
            {
                Log.Warning("The CopyToTexture function of Image is not supported in Simulator Mode!");
                return;
            }

            // Fast path for a raw buffer copy, taken only when flipY is true, there is no padding
            // and the formats match exactly.
            if (flipY
                && BufferWidth == Width && BufferHeight == Height
                && PixelFormat.ToTextureFormat() == texture2D.format)
            {
                CopyBufferToTexture(texture2D);
                return;
            }

            // Formats with packed or subsampled layouts are excluded because the per-byte channel
            // copy below assumes one byte per channel.
            if (PixelFormat == PixelFormat.RGB565 || PixelFormat == PixelFormat.NV21
                || PixelFormat == PixelFormat.NV12 || PixelFormat == PixelFormat.UNKNOWN_FORMAT)
            {
                Log.Error("Pixel format " + PixelFormat + " is not supported for copying to texture.");
                return;
            }

            if (texture2D.format != TextureFormat.Alpha8 && texture2D.format != TextureFormat.RGB24
                && texture2D.format != TextureFormat.RGBA32)
            {
                Log.Error("Texture format " + texture2D.format + " is not supported for copying from image");
                return;
            }

            ResizeTexture(texture2D, Description.Width, Description.Height, texture2D.format);

            // Each image byte becomes one channel; extra texture channels repeat the last copied
            // one. For example, a 1-channel image written to RGBA32 gets R copied into G, B and A.
            int numChannelsExpected = PixelFormatExtensions.GetChannelCount(Description.PixelFormat);
            int numChannelsForTexture = 4;

            if (texture2D.format == TextureFormat.Alpha8)
            {
                numChannelsForTexture = 1;
            }
            else if (texture2D.format == TextureFormat.RGB24)
            {
                numChannelsForTexture = 3;
            }

            var colors = texture2D.GetPixels();

            int pixelIndex = 0;
            int offset = 0;
            int width = Description.Width;
            int height = Description.Height;

            if (!flipY)
            {
                // When flipY is false, writing starts at the last row and moves up. For example,
                // with width 4 and height 3 the start offset is 8.
                offset = (width * height) - width;
            }

            for (int row = 0; row < height; ++row)
            {
                // Each row starts a stride (in bytes) after the last, past any padding.
                pixelIndex = row * Description.Stride;
                for (int col = 0; col < width; ++col)
                {
                    var writeIndex = offset + col;

                    // NOTE: Vuforia image data always has less than or equal channels as Unity textures
                    // Copy channels for which we have data
                    for (int pixelChannel = 0; pixelChannel < numChannelsExpected; ++pixelChannel)
                    {
                        colors[writeIndex][pixelChannel] = Pixels[pixelIndex++] / 255f;
                    }

                    // Replicate last channel from actual data through to respect
                    // requirements of texture format
                    for (int channel = numChannelsExpected; channel < numChannelsForTexture; ++channel)
                    {
                        colors[writeIndex][channel] = colors[writeIndex][channel - 1];
                    }
                }

                if (!flipY)
                {
                    offset -= width;
                }
                else
                {
                    offset += width;
                }
            }

            texture2D.SetPixels(colors);
            texture2D.Apply();
        }

        static void ResizeTexture(Texture2D texture, int width, int height, TextureFormat format)
        {
            if (texture.width != width || texture.height != height ||
                texture.format != format)
            {
                // Reinitializing discards the existing pixel contents; it is skipped when size and
                // format already match.
                texture.Reinitialize(width, height, format, false);
            }
        }
    }

    /// <summary>
    /// An immutable description of an <see cref="Image"/>.
    /// </summary>
    public class ImageDescription
    {
        /// <summary>
        /// Width of the image in pixels.
        /// </summary>
        public int Width { get; private set; }

        /// <summary>
        /// Height of the image in pixels.
        /// </summary>
        public int Height { get; private set; }

        /// <summary>
        /// Number of pixels matching one row of the buffer.
        /// </summary>
        public int Stride { get; private set; }

        /// <summary>
        /// Width in pixels of the buffer.
        /// </summary>
        public int BufferWidth { get; private set; }

        /// <summary>
        /// Height in pixels of the buffer.
        /// </summary>
        public int BufferHeight { get; private set; }

        /// <summary>
        /// Pixel format of the image and buffer.
        /// </summary>
        public PixelFormat PixelFormat { get; private set; }

        /// <summary>
        /// Not part of Equals or GetHashCode, so two descriptions that differ only in buffer size
        /// compare as equal.
        /// </summary>
        public int BufferSize { get; }

        public ImageDescription(int width, int height, int stride, int bufferWidth, int bufferHeight,
            PixelFormat format, int bufferSize)
        {
            Width = width;
            Height = height;
            Stride = stride;
            BufferWidth = bufferWidth;
            BufferHeight = bufferHeight;
            PixelFormat = format;
            BufferSize = bufferSize;
        }

        /// <summary>
        /// An instance where all values are equal to zero.
        /// </summary>
        public static ImageDescription Zero => new ImageDescription(0, 0, 0, 0, 0, PixelFormat.UNKNOWN_FORMAT, 0);

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // An exact type match is required, so a subclass instance never equals a base
            // instance.
            if (obj.GetType() != GetType()) return false;
            return Equals((ImageDescription)obj);
        }

        protected bool Equals(ImageDescription other)
        {
            return Width == other.Width &&
                Height == other.Height &&
                Stride == other.Stride &&
                BufferWidth == other.BufferWidth &&
                BufferHeight == other.BufferHeight &&
                PixelFormat == other.PixelFormat;
        }

        public override int GetHashCode()
        {
            int hashCode = Width;
            hashCode = (hashCode * 397) ^ Height;
            hashCode = (hashCode * 397) ^ Stride;
            hashCode = (hashCode * 397) ^ BufferWidth;
            hashCode = (hashCode * 397) ^ BufferHeight;
            hashCode = (hashCode * 397) ^ (int)PixelFormat;
            return hashCode;
        }

        public override string ToString()
        {
            return string.Format("Width: {0}\nHeight: {1}, Stride: {2}, BufferWidth: {3}, BufferHeight: {4}, PixelFormat: {5}",
                                 Width, Height, Stride, BufferWidth, BufferHeight, PixelFormat);
        }
    }
}
