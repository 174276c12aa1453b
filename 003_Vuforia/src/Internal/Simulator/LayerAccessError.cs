namespace Vuforia.Internal.Simulator
{
    /// <summary>
    /// Result of getting hold of the simulator's occlusion layer; NOTHING means the layer is
    /// there to use.
    /// </summary>
    internal enum LayerAccessError
    {
        NOTHING,
        CANNOT_ACCESS_TAG_MANAGER,
        LAYER_LIMIT_REACHED
    }
}
