namespace Vuforia
{
    /// <summary>
    /// The glTF sampler filter codes.
    /// </summary>
    internal enum CsTextureFilterType
    {
        NEAREST = 9728,
        LINEAR = 9729,
        NEAREST_MIPMAP_NEAREST = 9984,
        LINEAR_MIPMAP_NEAREST = 9985,
        NEAREST_MIPMAP_LINEAR = 9986,
        LINEAR_MIPMAP_LINEAR = 9987
    }
}
