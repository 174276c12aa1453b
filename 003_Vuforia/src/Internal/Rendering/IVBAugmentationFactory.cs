/*
 * Declares a factory that makes an IVBAugmentationRenderer from an IVuEngine and a deinit action.
 */
using System;

namespace Vuforia.Internal.Rendering
{
    internal interface IVBAugmentationFactory
    {
        IVBAugmentationRenderer CreateVBAugmentationRenderer(IVuEngine vuEngine, Action deinit);
    }
}
