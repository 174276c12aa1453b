/*
 * Carries three raw native pointers for video background rendering; the struct itself neither
 * allocates nor frees them.
 */
using System;


namespace Vuforia
{
    internal struct VuRenderVideoBackgroundData
    {
        public IntPtr renderData;
        public IntPtr textureData;
        public IntPtr textureUnitData;
    }
}
