/*
 * Wraps a native glTF texture and builds a Unity Texture2D from it on first access. GetTexture
 * reads the sampler and image source, then the sampler's min filter and both wrap modes, then the
 * image, copies its pixels into a new texture and applies the mapped wrap and filter settings. A
 * failed step before the texture is created is logged and returns null without caching, so the
 * next access starts over. Equality and hashing use only the native handle.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Vuforia.Internal.Utility.GLTFLoading
{
    internal class GLTFTexture
    {
        private IntPtr mNativeTexture;
        private Texture2D mTexture;

        internal GLTFTexture(IntPtr nativeTexture)
        {
            mNativeTexture = nativeTexture;
        }

        internal Texture2D Texture => mTexture ?? GetTexture();
        
        /// <summary>
        /// Two wrappers around the same native handle are equal and hash alike, so duplicates
        /// collapse in sets and dictionaries.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as GLTFTexture);
        }

        public bool Equals(GLTFTexture other)
        {
            return other != null && mNativeTexture.Equals(other.mNativeTexture);
        }

        public override int GetHashCode()
        {
            return mNativeTexture.GetHashCode();
        }

        /// <summary>
        /// Each native call must succeed before the next: the sampler supplies filter and wrap
        /// settings, and the source supplies the image.
        /// </summary>
        private Texture2D GetTexture()
        {
            CsResult result =
                VuCesiumTiles.csTextureGetSampler(mNativeTexture,
                                                  out IntPtr samplerPtr);
            if (result != CsResult.OK)
            {
                Log.Error("Unable to get texture sampler");
                return null;
            }

            result = VuCesiumTiles.csTextureGetSource(mNativeTexture,
                                                      out IntPtr sourcePtr);
            if (result != CsResult.OK)
            {
                Log.Error("Unable to get texture source");
                return null;
            }

            result =
                VuCesiumTiles.csSamplerGetMinFilter(samplerPtr,
                                                    out CsTextureFilterType
                                                        filterMode);
            if (result != CsResult.OK)
            {
                Log.Error("Unable to get sampler min filter");
                return null;
            }

            result =
                VuCesiumTiles.csSamplerGetWrapS(samplerPtr,
                                                out CsTextureWrapType wrapModeU);
            if (result != CsResult.OK)
            {
                Log.Error("Unable to get sampler wrapS");
                return null;
            }

            result =
                VuCesiumTiles.csSamplerGetWrapT(samplerPtr,
                                                out CsTextureWrapType wrapModeV);
            if (result != CsResult.OK)
            {
                Log.Error("Unable to get sampler wrapT");
                return null;
            }

            result =
                VuCesiumTiles.csTextureSourceGetImage(sourcePtr,
                                                      out IntPtr imagePtr);
            if (result != CsResult.OK)
            {
                Log.Error("Unable to get VuImage");
                return null;
            }

            Image image = new Image(new VuImage(imagePtr, false));

            // The name lookup is optional; if it fails the texture is still built, just without
            // the native name.
            string textureName = "";
            result = VuCesiumTiles.csTextureGetName(mNativeTexture,
                                                    out IntPtr namePtr);
            if (result == CsResult.OK)
                textureName = Marshal.PtrToStringAnsi(namePtr);

            // Created at the image's size and mapped pixel format with no mipmap chain; the field
            // is assigned here, so only failures before this point leave it null.
            mTexture =
                new Texture2D(image.Width,
                              image.Height,
                              image.PixelFormat.ToTextureFormat(),
                              false);

            image.CopyBufferToTexture(mTexture);

            mTexture.wrapModeU = GetGLTFWrapMode(wrapModeU);
            mTexture.wrapModeV = GetGLTFWrapMode(wrapModeV);
            mTexture.filterMode = GetGLTFFilterMode(filterMode);
            mTexture.name = textureName;

            return mTexture;
        }

        /// <summary>
        /// Unknown wrap types fall back to Repeat.
        /// </summary>
        private static TextureWrapMode
            GetGLTFWrapMode(CsTextureWrapType wrapType)
        {
            switch (wrapType)
            {
                case CsTextureWrapType.REPEAT: // 10497
                    return TextureWrapMode.Repeat;

                case CsTextureWrapType.CLAMP_TO_EDGE: // 33071
                    return TextureWrapMode.Clamp;

                case CsTextureWrapType.MIRRORED_REPEAT: // 33648
                    return TextureWrapMode.Mirror;

                default:
                    return TextureWrapMode.Repeat;
            }
        }

        /// <summary>
        /// Only the min filter is mapped: NEAREST gives Point, LINEAR gives Bilinear, each mipmap
        /// variant gives Trilinear, and unknown values fall back to Point.
        /// </summary>
        private static FilterMode
            GetGLTFFilterMode(CsTextureFilterType filterType)
        {
            switch (filterType)
            {
                case CsTextureFilterType.NEAREST: // 9728
                    return FilterMode.Point;

                case CsTextureFilterType.LINEAR: // 9729
                    return FilterMode.Bilinear;

                case CsTextureFilterType.NEAREST_MIPMAP_NEAREST: // 9984
                    return FilterMode.Trilinear;

                case CsTextureFilterType.NEAREST_MIPMAP_LINEAR: // 9985
                    return FilterMode.Trilinear;

                case CsTextureFilterType.LINEAR_MIPMAP_NEAREST: // 9986
                    return FilterMode.Trilinear;

                case CsTextureFilterType.LINEAR_MIPMAP_LINEAR: // 9987
                    return FilterMode.Trilinear;

                default:
                    return FilterMode.Point;
            }
        }
    }
}
