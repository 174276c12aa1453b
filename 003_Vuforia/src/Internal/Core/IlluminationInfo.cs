using UnityEngine;

namespace Vuforia.Internal.Core
{
    /// <summary>
    /// The illumination values of one observation. A null value is one the device cannot provide.
    /// </summary>
    internal struct IlluminationInfo
    {
        public float? AmbientIntensity;
        public float? AmbientColorTemperature;
        public float? IntensityCorrection;
        public Vector4? ColorCorrection;
    }
}
