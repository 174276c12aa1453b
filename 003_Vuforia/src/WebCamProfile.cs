namespace Vuforia
{
    /// <summary>
    /// The webcam profiles the editor reads: the capture settings to use for a webcam device.
    /// </summary>
    internal class WebCamProfile
    {
        /// <summary>
        /// The capture settings of one webcam device.
        /// </summary>
        internal struct ProfileData
        {
        }

        /// <summary>
        /// The profiles of all known webcam devices.
        /// </summary>
        internal class ProfileCollection
        {
        }
    }
}
