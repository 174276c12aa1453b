using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// Converts Unity's screen orientations; the engine's camera frames are in landscape left.
    /// </summary>
    internal static class ScreenOrientationExtensionMethods
    {
        /// <summary>
        /// The angle in degrees about the view axis that turns the orientation into the given one.
        /// Orientations follow each other in 90 degree steps: portrait, landscape left, portrait
        /// upside down, landscape right.
        /// </summary>
        public static float RotateToOrientation(this ScreenOrientation from, ScreenOrientation to)
        {
            return (GetQuarterTurns(to) - GetQuarterTurns(from) + 4) % 4 * 90f;
        }

        public static VuViewOrientation ToVuforiaScreenOrientation(this ScreenOrientation orientation)
        {
            switch (orientation)
            {
                case ScreenOrientation.Portrait:
                    return VuViewOrientation.PORTRAIT;
                case ScreenOrientation.PortraitUpsideDown:
                    return VuViewOrientation.PORTRAIT_UPSIDEDOWN;
                case ScreenOrientation.LandscapeRight:
                    return VuViewOrientation.LANDSCAPE_RIGHT;
                default:
                    return VuViewOrientation.LANDSCAPE_LEFT;
            }
        }

        /// <summary>
        /// An orientation that is none of the four counts as landscape left.
        /// </summary>
        static int GetQuarterTurns(ScreenOrientation orientation)
        {
            switch (orientation)
            {
                case ScreenOrientation.Portrait:
                    return 0;
                case ScreenOrientation.PortraitUpsideDown:
                    return 2;
                case ScreenOrientation.LandscapeRight:
                    return 3;
                default:
                    return 1;
            }
        }
    }
}
