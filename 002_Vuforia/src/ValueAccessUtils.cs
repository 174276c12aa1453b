/*
 * Wraps native getters that report success as a VuResult and hand the value back through an out
 * parameter, so callers get a plain return value instead. Each helper calls the given delegate
 * with the handle and throws if the result is FAILED. Otherwise it returns the out value,
 * converted first for strings and booleans.
 */
using System;
using System.Runtime.InteropServices;

namespace Vuforia
{
    internal static class ValueAccessUtils
    {
        internal delegate VuResult GetStringValueDelegate(IntPtr nativeHandle, out IntPtr stringHandle);
        internal delegate VuResult GetPrimitiveValueDelegate<T>(IntPtr nativeHandle, out T value) where T : struct;
        internal delegate VuResult GetBoolValueDelegate(IntPtr nativeHandle, out VuBool value);
        internal delegate VuResult GetStructValueDelegate<T>(IntPtr nativeHandle, out T value) where T : struct;
        internal delegate VuResult GetEnumValueDelegate<T>(IntPtr nativeHandle, out T value) where T : struct, IConvertible;

        /// <summary>
        /// Only VuResult.FAILED counts as an error, and any other result returns the string.
        /// Marshal.PtrToStringAnsi copies the native characters into a new managed string and
        /// yields null for a zero pointer. The native pointer is not released here.
        /// </summary>
        public static string GetStringValue(IntPtr nativeHandle, GetStringValueDelegate callback)
        {
            IntPtr stringHandle;
            if (callback(nativeHandle, out stringHandle) == VuResult.FAILED)
                throw new Exception("Failed to retrieve value");
            return Marshal.PtrToStringAnsi(stringHandle);
        }

        /// <summary>
        /// The primitive, struct and enum getters share one body and differ only in their delegate
        /// type constraints. Each returns the value exactly as the callback wrote it.
        /// </summary>
        public static T GetPrimitiveValue<T>(IntPtr nativeHandle, GetPrimitiveValueDelegate<T> callback) where T : struct
        {
            T value;
            if (callback(nativeHandle, out value) == VuResult.FAILED)
                throw new Exception("Failed to retrieve value");
            return value;
        }

        public static bool GetBoolValue(IntPtr nativeHandle, GetBoolValueDelegate callback)
        {
            VuBool value;
            if (callback(nativeHandle, out value) == VuResult.FAILED)
                throw new Exception("Failed to retrieve value");
            return ConversionUtils.ToBool(value);
        }

        public static T GetStructValue<T>(IntPtr nativeHandle, GetStructValueDelegate<T> callback) where T : struct
        {
            T value;
            if (callback(nativeHandle, out value) == VuResult.FAILED)
                throw new Exception("Failed to retrieve value");
            return value;
        }

        public static T GetEnumValue<T>(IntPtr nativeHandle, GetEnumValueDelegate<T> callback) where T : struct, IConvertible
        {
            T value;
            if (callback(nativeHandle, out value) == VuResult.FAILED)
                throw new Exception("Failed to retrieve value");
            return value;
        }
    }
}
