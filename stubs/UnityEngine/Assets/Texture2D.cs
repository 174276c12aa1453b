// Stand-in for Unity: Texture2D, an image whose pixels are kept in its raw format.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    /// <summary>
    /// A 2D texture holding its raw data as Unity lays it out: the rows of level 0 from the bottom
    /// up, in the bytes of its format, then the smaller mipmap levels when it has a mip chain.
    /// </summary>
    public sealed class Texture2D : Texture
    {
        #region PRIVATE_MEMBER_VARIABLES

        TextureFormat mFormat;
        int mMipmapCount;
        byte[] mData;

        #endregion // PRIVATE_MEMBER_VARIABLES



        #region CONSTRUCTION

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
            : this(width, height, textureFormat, mipChain, false)
        {
        }

        /// <summary>
        /// linear marks the data as not sRGB, which only matters when sampling; nothing samples it.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            Reinitialize(width, height, textureFormat, mipChain);
        }

        #endregion // CONSTRUCTION



        #region PROPERTIES

        public TextureFormat format
        {
            get { return mFormat; }
        }

        #endregion // PROPERTIES



        #region PUBLIC_METHODS

        /// <summary>
        /// Gives the texture a new size and format; the pixels become zero.
        /// </summary>
        public bool Reinitialize(int width, int height, TextureFormat format, bool hasMipMap)
        {
            if (width < 0 || height < 0)
            {
                throw new ArgumentException("Texture2D width and height must not be negative.");
            }

            mWidth = width;
            mHeight = height;
            mFormat = format;
            mMipmapCount = hasMipMap ? (int)Math.Floor(Math.Log(Math.Max(Math.Max(width, height), 1), 2)) + 1 : 1;
            int size = 0;
            for (int level = 0; level < mMipmapCount; level++)
            {
                size += LevelWidth(level) * LevelHeight(level) * BytesPerPixel(format);
            }

            mData = new byte[size];
            return true;
        }

        /// <summary>
        /// A copy of the raw data, all mipmap levels included.
        /// </summary>
        public byte[] GetRawTextureData()
        {
            return (byte[])mData.Clone();
        }

        /// <summary>
        /// Fills the raw data from unmanaged memory; size must cover it all.
        /// </summary>
        public void LoadRawTextureData(IntPtr data, int size)
        {
            if (size < mData.Length)
            {
                throw new ArgumentException("LoadRawTextureData: not enough data provided (will result in overread).");
            }

            Marshal.Copy(data, mData, 0, mData.Length);
        }

        /// <summary>
        /// The colours of level 0, row by row from the bottom; channels the format lacks read as
        /// 0 (alpha as 1).
        /// </summary>
        public Color[] GetPixels()
        {
            var colors = new Color[mWidth * mHeight];
            for (int i = 0; i < colors.Length; i++)
            {
                colors[i] = ReadPixel(mData, i * BytesPerPixel(mFormat));
            }

            return colors;
        }

        /// <summary>
        /// Sets the colours of level 0, row by row from the bottom.
        /// </summary>
        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != mWidth * mHeight)
            {
                throw new ArgumentException("SetPixels: the colour array must have width * height elements.");
            }

            for (int i = 0; i < colors.Length; i++)
            {
                WritePixel(mData, i * BytesPerPixel(mFormat), colors[i]);
            }
        }

        /// <summary>
        /// Ends a change of the pixels: the smaller mipmap levels are computed anew from level 0,
        /// each pixel the mean of the 2x2 pixels above it.
        /// </summary>
        public void Apply()
        {
            int bpp = BytesPerPixel(mFormat);
            int offset = 0;
            for (int level = 1; level < mMipmapCount; level++)
            {
                int srcWidth = LevelWidth(level - 1), srcHeight = LevelHeight(level - 1);
                int dstOffset = offset + srcWidth * srcHeight * bpp;
                for (int y = 0; y < LevelHeight(level); y++)
                {
                    for (int x = 0; x < LevelWidth(level); x++)
                    {
                        var sum = new Color();
                        int count = 0;
                        for (int sy = 2 * y; sy < Math.Min(2 * y + 2, srcHeight); sy++)
                        {
                            for (int sx = 2 * x; sx < Math.Min(2 * x + 2, srcWidth); sx++)
                            {
                                Color c = ReadPixel(mData, offset + (sy * srcWidth + sx) * bpp);
                                sum = new Color(sum.r + c.r, sum.g + c.g, sum.b + c.b, sum.a + c.a);
                                count++;
                            }
                        }

                        WritePixel(mData, dstOffset + (y * LevelWidth(level) + x) * bpp,
                                   new Color(sum.r / count, sum.g / count, sum.b / count, sum.a / count));
                    }
                }

                offset = dstOffset;
            }
        }

        #endregion // PUBLIC_METHODS



        #region PRIVATE_METHODS

        int LevelWidth(int level)
        {
            return Math.Max(1, mWidth >> level);
        }

        int LevelHeight(int level)
        {
            return Math.Max(1, mHeight >> level);
        }

        static int BytesPerPixel(TextureFormat format)
        {
            switch (format)
            {
                case TextureFormat.Alpha8:
                case TextureFormat.R8:
                    return 1;
                case TextureFormat.RG16:
                case TextureFormat.RGB565:
                    return 2;
                case TextureFormat.RGB24:
                    return 3;
                case TextureFormat.RGBA32:
                    return 4;
                default:
                    throw new ArgumentException("Unsupported texture format " + format);
            }
        }

        Color ReadPixel(byte[] data, int offset)
        {
            switch (mFormat)
            {
                case TextureFormat.Alpha8:
                    return new Color(0f, 0f, 0f, data[offset] / 255f);
                case TextureFormat.R8:
                    return new Color(data[offset] / 255f, 0f, 0f, 1f);
                case TextureFormat.RG16:
                    return new Color(data[offset] / 255f, data[offset + 1] / 255f, 0f, 1f);
                case TextureFormat.RGB24:
                    return new Color(data[offset] / 255f, data[offset + 1] / 255f, data[offset + 2] / 255f, 1f);
                case TextureFormat.RGBA32:
                    return new Color32(data[offset], data[offset + 1], data[offset + 2], data[offset + 3]);
                default:
                    int packed = data[offset] | (data[offset + 1] << 8);
                    return new Color(((packed >> 11) & 31) / 31f, ((packed >> 5) & 63) / 63f, (packed & 31) / 31f, 1f);
            }
        }

        void WritePixel(byte[] data, int offset, Color color)
        {
            Color32 c = Color32.FromColor(color);
            switch (mFormat)
            {
                case TextureFormat.Alpha8:
                    data[offset] = c.a;
                    break;
                case TextureFormat.R8:
                    data[offset] = c.r;
                    break;
                case TextureFormat.RG16:
                    data[offset] = c.r;
                    data[offset + 1] = c.g;
                    break;
                case TextureFormat.RGB24:
                    data[offset] = c.r;
                    data[offset + 1] = c.g;
                    data[offset + 2] = c.b;
                    break;
                case TextureFormat.RGBA32:
                    data[offset] = c.r;
                    data[offset + 1] = c.g;
                    data[offset + 2] = c.b;
                    data[offset + 3] = c.a;
                    break;
                default:
                    int packed = ((int)Math.Round(Mathf.Clamp(color.r, 0f, 1f) * 31f) << 11)
                                 | ((int)Math.Round(Mathf.Clamp(color.g, 0f, 1f) * 63f) << 5)
                                 | (int)Math.Round(Mathf.Clamp(color.b, 0f, 1f) * 31f);
                    data[offset] = (byte)packed;
                    data[offset + 1] = (byte)(packed >> 8);
                    break;
            }
        }

        #endregion // PRIVATE_METHODS
    }
}
