/*
 * Converts between the Cs-prefixed enums and the StorageType and CesiumTiles enums: error codes
 * come in and storage types go out. Each switch maps one member to one member and throws
 * ArgumentOutOfRangeException for any value it has no case for, so a new enum member needs a new
 * case here.
 */
using System;

namespace Vuforia.CesiumAPI
{
    internal static class CesiumExtensionMethods
    {
        /// <summary>
        /// For example, ERROR_CODE_INVALID_FORMAT becomes CesiumTiles.ErrorCode.INVALID_FORMAT.
        /// </summary>
        public static CesiumTiles.ErrorCode ToErrorCode(this CsErrorCode input)
        {
            switch (input)
            {
                case CsErrorCode.ERROR_CODE_NONE:
                    return CesiumTiles.ErrorCode.NONE;
                case CsErrorCode.ERROR_CODE_FILE_LOAD_FAILED:
                    return CesiumTiles.ErrorCode.FILE_LOAD_FAILED;
                case CsErrorCode.ERROR_CODE_INVALID_FORMAT:
                    return CesiumTiles.ErrorCode.INVALID_FORMAT;
                default:
                    // An unlisted value, such as an integer cast to the enum, throws here instead
                    // of falling back to NONE.
                    throw new ArgumentOutOfRangeException(nameof(input), input, null);
            }
        }
        public static CsStorageType ToCsStorageType(this StorageType input)
        {
            switch (input)
            {
                case StorageType.APP:
                    return CsStorageType.STORAGE_TYPE_APP;
                case StorageType.APP_RESOURCE:
                    return CsStorageType.STORAGE_TYPE_APP_RESOURCE;
                case StorageType.ABSOLUTE:
                    return CsStorageType.STORAGE_TYPE_ABSOLUTE;
                default:
                    throw new ArgumentOutOfRangeException(nameof(input), input, null);
            }
        }
    }
}
