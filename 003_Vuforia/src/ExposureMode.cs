/*
 * Camera exposure modes, numbered from 1, so no member has the default value zero.
 */
namespace Vuforia
{
    using Vuforia.Internal;

    public enum ExposureMode
    {
        EXPOSURE_MODE_TRIGGERAUTO = 1,
        EXPOSURE_MODE_CONTINUOUSAUTO = 2,
        EXPOSURE_MODE_FIXED = 3,
    }
}
