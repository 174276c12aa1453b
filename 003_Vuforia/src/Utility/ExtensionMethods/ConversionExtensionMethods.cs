/*
 * Offers native-to-Unity conversions in extension form. ToVuBool and ToMatrix4x4 only pass their
 * argument on to ConversionUtils and NativeToUnityConversionUtil and return whatever those give.
 * ToObserverType maps each of thirteen VuObserverType values to the ObserverType member of the
 * same name, and any value without a case throws.
 */
using System;
using UnityEngine;
using Vuforia.Internal.NativeBridge;

namespace Vuforia.Utility.ExtensionMethods
{
    /// <summary>
    /// Conversions from native wrapper values that the code calls in extension form.
    /// </summary>
    internal static class ConversionExtensionMethods
    {
        public static VuBool ToVuBool(this bool value)
        {
            // Result is exactly that of ConversionUtils.ToVuBool; nothing is added here.
            return ConversionUtils.ToVuBool(value);
        }

        public static Matrix4x4 ToMatrix4x4(this VuMatrix44F matrix)
        {
            // Result is exactly that of NativeToUnityConversionUtil.VuMatrix44FToMatrix4x4 for the
            // same matrix.
            return NativeToUnityConversionUtil.VuMatrix44FToMatrix4x4(matrix);
        }

        /// <summary>
        /// Both enums share their values, but each is mapped by name so that a value added on one
        /// side only fails here.
        /// </summary>
        public static ObserverType ToObserverType(this VuObserverType observerType)
        {
            switch (observerType)
            {
                case VuObserverType.IMAGE_TARGET:
                    return ObserverType.IMAGE_TARGET;
                case VuObserverType.CYLINDER_TARGET:
                    return ObserverType.CYLINDER_TARGET;
                case VuObserverType.MULTI_TARGET:
                    return ObserverType.MULTI_TARGET;
                case VuObserverType.VUMARK:
                    return ObserverType.VUMARK;
                case VuObserverType.MODEL_TARGET:
                    return ObserverType.MODEL_TARGET;
                case VuObserverType.AREA_TARGET:
                    return ObserverType.AREA_TARGET;
                case VuObserverType.DEVICE_POSE:
                    return ObserverType.DEVICE_POSE;
                case VuObserverType.ANCHOR:
                    return ObserverType.ANCHOR;
                case VuObserverType.CLOUD_IMAGE_TARGET:
                    return ObserverType.CLOUD_IMAGE_TARGET;
                case VuObserverType.ILLUMINATION:
                    return ObserverType.ILLUMINATION;
                case VuObserverType.VALIDATION_AREA:
                    return ObserverType.VALIDATION_AREA;
                case VuObserverType.MESH:
                    return ObserverType.MESH;
                case VuObserverType.BARCODE:
                    return ObserverType.BARCODE;
                default:
                    // Any VuObserverType value without a case above, such as an integer cast to
                    // the enum, throws ArgumentOutOfRangeException with the parameter name and the
                    // value instead of returning an ObserverType.
                    throw new ArgumentOutOfRangeException(nameof(observerType), observerType, null);
            }
        }
    }
}
