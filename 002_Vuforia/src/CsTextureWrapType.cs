namespace Vuforia
{
    /// <summary>
    /// The glTF sampler wrap codes.
    /// </summary>
    internal enum CsTextureWrapType
    {
        REPEAT = 10497,
        CLAMP_TO_EDGE = 33071,
        MIRRORED_REPEAT = 33648
    }
}
