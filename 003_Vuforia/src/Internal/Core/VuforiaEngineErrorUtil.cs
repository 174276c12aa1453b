using System;

namespace Vuforia.Internal.Core
{
    using System.Runtime.InteropServices;

    static class VuforiaEngineErrorUtil
    {
        /// <summary>
        /// Only 0x600 and 0x601 map to values; any other code throws, so new native codes need a
        /// case here.
        /// </summary>
        public static VuforiaEngineError ToVuforiaEngineError(int vuErrorCode)
        {
            switch (vuErrorCode)
            {
                case 0x600: return VuforiaEngineError.INVALID_LICENSE;
                case 0x601: return VuforiaEngineError.CAMERA_DEVICE_LOST;
                default: throw new ArgumentOutOfRangeException();
            }
        }
    }
} // namespace Vuforia.Internal.Core
