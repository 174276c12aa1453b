/*
 * Maps each supported native camera pixel format to the textures needed to hold one frame of a
 * given size. Each format owns a lambda in a static dictionary, and GetTextureDefinitions looks
 * the format up and calls that lambda with the frame width and height, so every call builds fresh
 * TextureDefinition objects. Packed RGB and grayscale formats use one full-size texture bound to
 * _MainTex. The YUV 4:2:0 formats split luma and chroma into two or three textures whose chroma
 * planes are half size in each axis. Texture ids run 0, 1, 2 in plane order and pair with
 * _MainTex, _UVTex1 and _UVTex2.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia.Internal.Rendering
{
    internal static class TextureDefinitionsProvider
    {
        /// <summary>
        /// Shader property names a plane is bound to: _MainTex always holds plane 0
        /// (full-resolution color or luma), and _UVTex1 and _UVTex2 hold the chroma planes.
        /// </summary>
        const string MAIN_TEX = "_MainTex";
        const string UV_TEX_1 = "_UVTex1";
        const string UV_TEX_2 = "_UVTex2";

        /// <summary>
        /// Returns the plane layout for one frame, with width and height in pixels of the full
        /// image; chroma sizes come from integer division, so odd sizes round down, e.g. 641x481
        /// gives 320x240 chroma planes.
        /// </summary>
        public static IEnumerable<TextureDefinition> GetTextureDefinitions(int width, int height,
            PixelFormat nativePixelFormat)
        {
            // An unmapped format throws a plain Exception rather than returning an empty sequence,
            // so callers never receive a layout with zero planes.
            if (!sDefinitionProviderMap.ContainsKey(nativePixelFormat))
            {
                throw new Exception($"PIXEL_FORMAT {nativePixelFormat} has no TextureDataDefinition. " +
                    "Video background rendering is not possible.");
            }

            // Invokes the format's lambda; the returned array is newly allocated on each call, so
            // a caller may keep or change it without affecting later lookups.
            return sDefinitionProviderMap[nativePixelFormat].Invoke(width, height);
        }

        /// <summary>
        /// Keyed by native format; each value takes (width, height) and returns the planes with
        /// TextureId equal to their array index.
        /// </summary>
        static readonly
            Dictionary<PixelFormat, Func<int, int, IEnumerable<TextureDefinition>>> sDefinitionProviderMap =
                new()
                {
                    {
                        PixelFormat.GRAYSCALE, (width, height) =>
                            new[]
                            {
                                new TextureDefinition
                                {
                                    // A single 8-bit channel (R8) at full size, e.g. 640x480 gives
                                    // one 640x480 texture.
                                    TextureId = 0,
                                    Width = width,
                                    Height = height,
                                    TextureFormat = TextureFormat.R8,
                                    ShaderTextureName = MAIN_TEX
                                }
                            }
                    },
                    {
                        PixelFormat.RGBA8888, (width, height) =>
                            new[]
                            {
                                new TextureDefinition
                                {
                                    // Four 8-bit channels per pixel map directly to RGBA32 at full
                                    // size.
                                    TextureId = 0,
                                    Width = width,
                                    Height = height,
                                    TextureFormat = TextureFormat.RGBA32,
                                    ShaderTextureName = MAIN_TEX
                                }
                            }
                    },
                    {
                        PixelFormat.RGB888, (width, height) =>
                            new[]
                            {
                                new TextureDefinition
                                {
                                    // Three 8-bit channels map to RGB24 at full size.
                                    TextureId = 0,
                                    Width = width,
                                    Height = height,
                                    TextureFormat = TextureFormat.RGB24,
                                    ShaderTextureName = MAIN_TEX
                                }
                            }
                    },
                    {
                        PixelFormat.RGB565, (width, height) =>
                            new[]
                            {
                                new TextureDefinition
                                {
                                    // 16-bit packed pixels use Unity's matching RGB565 format at
                                    // full size.
                                    TextureId = 0,
                                    Width = width,
                                    Height = height,
                                    TextureFormat = TextureFormat.RGB565,
                                    ShaderTextureName = MAIN_TEX
                                }
                            }
                    },
                    {
                        PixelFormat.NV21, (width, height) =>
                            new[]
                            {
                                new TextureDefinition
                                {
                                    // Semi-planar: a full-size R8 luma plane plus one half-size
                                    // RG16 plane holding both chroma samples interleaved, e.g.
                                    // 1280x720 gives 1280x720 and 640x360.
                                    TextureId = 0,
                                    Width = width,
                                    Height = height,
                                    TextureFormat = TextureFormat.R8,
                                    ShaderTextureName = MAIN_TEX
                                },
                                new TextureDefinition
                                {
                                    TextureId = 1,
                                    Width = width / 2,
                                    Height = height / 2,
                                    TextureFormat = TextureFormat.RG16,
                                    ShaderTextureName = UV_TEX_1
                                },
                            }
                    },
                    {
                        PixelFormat.NV12, (width, height) =>
                            new[]
                            {
                                new TextureDefinition
                                {
                                    // Same two textures as NV21; these definitions hold nothing
                                    // that tells the two chroma interleave orders apart.
                                    TextureId = 0,
                                    Width = width,
                                    Height = height,
                                    TextureFormat = TextureFormat.R8,
                                    ShaderTextureName = MAIN_TEX
                                },
                                new TextureDefinition
                                {
                                    TextureId = 1,
                                    Width = width / 2,
                                    Height = height / 2,
                                    TextureFormat = TextureFormat.RG16,
                                    ShaderTextureName = UV_TEX_1
                                }
                            }
                    },
                    {
                        PixelFormat.YUV420P, (width, height) =>
                            new[]
                            {
                                new TextureDefinition
                                {
                                    // Fully planar: full-size R8 luma plus two separate half-size
                                    // R8 chroma planes bound to _UVTex1 and _UVTex2, e.g. 640x480
                                    // gives 640x480, 320x240 and 320x240.
                                    TextureId = 0,
                                    Width = width,
                                    Height = height,
                                    TextureFormat = TextureFormat.R8,
                                    ShaderTextureName = MAIN_TEX
                                },
                                new TextureDefinition
                                {
                                    TextureId = 1,
                                    Width = width / 2,
                                    Height = height / 2,
                                    TextureFormat = TextureFormat.R8,
                                    ShaderTextureName = UV_TEX_1
                                },
                                new TextureDefinition
                                {
                                    TextureId = 2,
                                    Width = width / 2,
                                    Height = height / 2,
                                    TextureFormat = TextureFormat.R8,
                                    ShaderTextureName = UV_TEX_2
                                }
                            }
                    },
                    {
                        PixelFormat.YV12, (width, height) =>
                            new[]
                            {
                                new TextureDefinition
                                {
                                    // Same three planes as YUV420P; which chroma component lands
                                    // in _UVTex1 and which in _UVTex2 is not distinguished here.
                                    TextureId = 0,
                                    Width = width,
                                    Height = height,
                                    TextureFormat = TextureFormat.R8,
                                    ShaderTextureName = MAIN_TEX
                                },
                                new TextureDefinition
                                {
                                    TextureId = 1,
                                    Width = width / 2,
                                    Height = height / 2,
                                    TextureFormat = TextureFormat.R8,
                                    ShaderTextureName = UV_TEX_1
                                },
                                new TextureDefinition
                                {
                                    TextureId = 2,
                                    Width = width / 2,
                                    Height = height / 2,
                                    TextureFormat = TextureFormat.R8,
                                    ShaderTextureName = UV_TEX_2
                                }
                            }
                    }

                };
    }
}
