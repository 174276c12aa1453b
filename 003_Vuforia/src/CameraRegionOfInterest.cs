using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// Region of interest (ROI) that can be used to either focus on mesh data that is relevant to the user and/or if only specific mesh data from a certain area is needed, 
    /// The ROI can be moved by the player to filter relevant data. the available data that an experience can receive depends
    /// on the available raw mesh data quality.
    /// </summary>
    /// <seealso cref="RuntimeMeshBehaviour"/>
    public class CameraRegionOfInterest
    {
        /// <summary>
        /// The 2D position in pixel coordinates of this ROI.
        /// </summary>
        public Vector2 ScreenPosition;
        /// <summary>
        /// The size of the clipping box is given with respect to the width of the screen width multiplied by the extent. Therefore an extent of 1.0 results in
        /// a clipping box that spans the entire screen width. If width and height of the screen are different then values of the extent larger than
        /// 1.0 result in clipping boxes that extend the screen dimensions while still having a quadratic shape.
        /// </summary>
        public float Extent;

        /// <summary>
        /// The extent is relative to screen width, e.g. 0.5 on a 1920-wide screen gives a 960-pixel
        /// square box.
        /// </summary>
        public CameraRegionOfInterest(Vector2 screenPosition, float extent)
        {
            ScreenPosition = screenPosition;
            Extent = extent;
        }

        /// <summary>
        /// Create a CameraRegionOfInterest representing the middle of the screen.
        /// </summary>
        public static CameraRegionOfInterest Default()
        {
            // The screen centre in pixels, e.g. (960, 540) for 1920x1080, with an extent of 1.0
            // spanning the full width.
            return new CameraRegionOfInterest(new Vector2(Screen.width / 2f, Screen.height / 2f), 1.0f);
        }
    }
}
