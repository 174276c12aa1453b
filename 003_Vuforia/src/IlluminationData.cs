using UnityEngine;
using Vuforia.Internal.Core;

namespace Vuforia
{
    /// <summary>
    /// This class contains information related to the illumination.
    /// </summary>
    public class IlluminationData
    {
        /// <summary>
        /// These defaults apply until the first UpdateIlluminationData call: neutral color
        /// correction (1,1,1,1) and an intensity correction of 0.466.
        /// </summary>
        const float INTENSITY_CORRECTION_DEFAULT = 0.466f;
        const float COLOR_CORRECTION_DEFAULT = 1.0f;

        private IlluminationInfo mIlluminationInfo;

        /// <summary>
        /// The intensity of the ambient light. If it is null, then the value cannot be provided by the underlying device.
        /// </summary>
        public float? AmbientIntensity => mIlluminationInfo.AmbientIntensity;

        /// <summary>
        /// The color temperature of the ambient light. If it is null, then the value cannot be provided by the underlying device.
        /// </summary>
        public float? AmbientColorTemperature => mIlluminationInfo.AmbientColorTemperature;

        /// <summary>
        /// Correction factor designed to bring the illumination information more in line with the environment.
        /// </summary>
        public float? IntensityCorrection => mIlluminationInfo.IntensityCorrection;

        /// <summary>
        /// Color correction factor designed to bring the illumination information more in line with the environment.
        /// </summary>
        public Vector4? ColorCorrection => mIlluminationInfo.ColorCorrection;

        /// <summary>
        /// The whole info is replaced, so null fields in the new data overwrite the previous
        /// values, including the defaults.
        /// </summary>
        internal void UpdateIlluminationData(IlluminationInfo illuminationInfo)
        {
            mIlluminationInfo = illuminationInfo;
        }

        public IlluminationData()
        {
            // Intensity and color temperature start as null, which means "not provided by the
            // device" and not zero.
            mIlluminationInfo = new IlluminationInfo
            {
                AmbientIntensity = null,
                AmbientColorTemperature = null,
                ColorCorrection = new Vector4(COLOR_CORRECTION_DEFAULT, COLOR_CORRECTION_DEFAULT, COLOR_CORRECTION_DEFAULT, COLOR_CORRECTION_DEFAULT),
                IntensityCorrection = INTENSITY_CORRECTION_DEFAULT
            };
        }
    }
}
