using UnityEngine;

namespace Vuforia
{
    static class UnityViewportUtilities
    {
        /// <summary>
        /// Viewport size in pixels, worked out from the camera rect so that cameras not covering
        /// the full screen are handled.
        /// </summary>
        public static Vector2 ViewportSize(Camera camera)
        {
            var unityOriginPixels =  camera.ViewportToScreenPoint(new Vector2(0,0));
            var unityMaxPixels =  camera.ViewportToScreenPoint(new Vector2(1,1));

            return new Vector2(unityMaxPixels.x - unityOriginPixels.x, 
                               unityMaxPixels.y - unityOriginPixels.y);
        }

        /// <summary>
        /// This method converts the given viewport coordinates to normalized device coordinates (NDC)
        /// The conversion takes into account the rectangle defined by the given background texture
        /// viewport rect with respect to the given unity viewport (width and height in pixels)
        /// 
        /// Definitions:
        /// - unity viewport coordinates: range from (0,0) to (1,1) with bottom left being (0,0)
        ///                               and top right being (1,1)
        /// - NDC coordinates: range from (0,0) to (1,1) with (0,0) corresponding to the bottom left
        ///                   and (1,1) being the top right corner of the image
        /// </summary>
        public static Vector2 UnityViewportToNormalizedDeviceCoordinates(Vector2 unityViewportSizePixels, 
                                                                         Vector2 unityViewportCoordinates, 
                                                                         Rect bgTextureViewportRect)
        {
            float x0tex = bgTextureViewportRect.xMin;
            float y0tex = bgTextureViewportRect.yMin;
            float widthTex = bgTextureViewportRect.width;
            float heightTex = bgTextureViewportRect.height;

            Vector2 unityViewportPixels = new Vector2(
                unityViewportCoordinates.x * unityViewportSizePixels.x,
                unityViewportCoordinates.y * unityViewportSizePixels.y);

            // With a viewport of 1000 px, a coordinate of 0.5 and a texture rect starting at 100
            // with width 800, ndcX = (500 - 100) / 800 = 0.5. A zero width or height gives
            // infinity or NaN.
            float ndcX = (unityViewportPixels.x - x0tex) / widthTex;
            float ndcY = (unityViewportPixels.y - y0tex) / heightTex;

            return new Vector2(ndcX, ndcY);
        }
    }
}
