/*
 * Wraps a render view's resolution, held as a VuVector2I, in a struct.
 */
namespace Vuforia
{
    internal struct VuRenderViewConfig
    {
        public VuVector2I resolution;
    }
}
