// Stand-in for Unity: the enums of textures, meshes and colour spaces.
using System;

namespace UnityEngine
{
    /// <summary>
    /// The colour space the project renders in.
    /// </summary>
    public enum ColorSpace
    {
        Gamma = 0,
        Linear = 1
    }

    /// <summary>
    /// How a texture is filtered when sampled.
    /// </summary>
    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2
    }

    /// <summary>
    /// How texture coordinates outside 0..1 are treated.
    /// </summary>
    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
        Mirror = 2
    }

    /// <summary>
    /// The pixel layouts of a Texture2D's raw data (bytes per pixel: Alpha8 and R8 1, RG16 and
    /// RGB565 2, RGB24 3, RGBA32 4).
    /// </summary>
    public enum TextureFormat
    {
        /// <summary>Alpha only, one byte.</summary>
        Alpha8 = 1,
        /// <summary>R, G, B: one byte each.</summary>
        RGB24 = 3,
        /// <summary>R, G, B, A: one byte each.</summary>
        RGBA32 = 4,
        /// <summary>A 16-bit little-endian value: red in bits 11-15, green in 5-10, blue in 0-4.</summary>
        RGB565 = 7,
        /// <summary>R, G: one byte each.</summary>
        RG16 = 62,
        /// <summary>Red only, one byte.</summary>
        R8 = 63
    }

    /// <summary>
    /// What the indices of a mesh describe.
    /// </summary>
    public enum MeshTopology
    {
        Triangles = 0,
        Points = 5
    }

    /// <summary>
    /// Which preprocessing a MeshCollider applies to its mesh.
    /// </summary>
    [Flags]
    public enum MeshColliderCookingOptions
    {
        None = 0
    }
}
