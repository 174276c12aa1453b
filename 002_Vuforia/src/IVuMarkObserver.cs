/*
 * Declares a disposable observer for one template. It exposes identity strings, a 2D size and
 * origin, a bounding box, a user data string, and settings for tracking from runtime appearance,
 * tracking optimization and motion hint.
 */
using System;

namespace Vuforia
{
    internal interface IVuMarkObserver : IVuObserver, IDisposable
    {
        string TemplateUniqueID { get; }
        string TemplateName { get; }
        VuVector2F TemplateSize { get; }
        VuAABB BoundingBox { get; }
        string UserData { get; }
        VuVector2F Origin { get; }
        bool TrackingFromRuntimeAppearance { get; }
        VuTrackingOptimization TrackingOptimization { get; }
        VuMotionHint MotionHint { get; }

        /// <summary>
        /// As with image targets, template size changes only through scale. The other setters each
        /// mirror one of the read-only properties above.
        /// </summary>
        bool SetTemplateScale(float scale);
        bool SetTrackingFromRuntimeAppearance(bool enable);
        bool SetTrackingOptimization(VuTrackingOptimization optimization);
        bool SetMotionHint(VuMotionHint motionHint);
    }
}
