/*
 * Declares render settings: view config, video background view info and the projection near and
 * far values, each with a bool-returning setter.
 */
using System;

namespace Vuforia
{
    internal interface IVuRenderController
    {
        VuRenderViewConfig RenderViewConfig { get; }
        VuVideoBackgroundViewInfo VideoBackgroundViewInfo { get; }
        /// <summary>
        /// Near and far are packed together as a Tuple&lt;float, float&gt; in both the getter and
        /// the setter.
        /// </summary>
        Tuple<float, float> ProjectionMatrixNearFar { get; }

        bool SetRenderViewConfig(VuRenderViewConfig rvConfig);
        bool SetProjectionMatrixNearFar(Tuple<float, float> nearFar);
        /// <summary>
        /// The viewport mode can be set but has no getter here.
        /// </summary>
        bool SetVideoBackgroundViewportMode(VuVideoBackgroundViewportMode vbMode);
    }
}
