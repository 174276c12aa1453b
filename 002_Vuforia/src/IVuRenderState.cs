/*
 * Declares the render data held by an IVuState: a viewport, a video background projection and
 * mesh, and the view and projection matrices.
 */
namespace Vuforia
{
    internal interface IVuRenderState
    {
        VuVector4I Viewport { get; }
        VuMatrix44F VBProjectionMatrix { get; }
        VuMesh VBMesh { get; }

        VuMatrix44F ViewMatrix { get; }
        VuMatrix44F ProjectionMatrix { get; }
    }
}
