/*
 * Converts the native VuBarcodeType into BarcodeBehaviour.BarcodeType with one switch case per
 * symbology. Each value maps to the member of the same name, so the result does not depend on the
 * numbers behind either enum. Fourteen types are covered, from UPCA to MICROQRCODE. Any value
 * without a case throws instead of falling back to a default type.
 */
using System;

namespace Vuforia.Utility.ExtensionMethods
{
    /// <summary>
    /// Native-to-public conversion of barcode symbologies, by name.
    /// </summary>
    internal static class BarcodeExtensionMethods
    {
        public static BarcodeBehaviour.BarcodeType ToBarcodeType(this VuBarcodeType type)
        {
            // Cases match by name; a value that is added to VuBarcodeType without a case here
            // reaches the default branch.
            switch (type)
            {
                case VuBarcodeType.UPCA:
                    return BarcodeBehaviour.BarcodeType.UPCA;
                case VuBarcodeType.UPCE:
                    return BarcodeBehaviour.BarcodeType.UPCE;
                case VuBarcodeType.EAN8:
                    return BarcodeBehaviour.BarcodeType.EAN8;
                case VuBarcodeType.EAN13:
                    return BarcodeBehaviour.BarcodeType.EAN13;
                case VuBarcodeType.CODE39:
                    return BarcodeBehaviour.BarcodeType.CODE39;
                case VuBarcodeType.CODE93:
                    return BarcodeBehaviour.BarcodeType.CODE93;
                case VuBarcodeType.CODE128:
                    return BarcodeBehaviour.BarcodeType.CODE128;
                case VuBarcodeType.CODABAR:
                    return BarcodeBehaviour.BarcodeType.CODABAR;
                case VuBarcodeType.ITF:
                    return BarcodeBehaviour.BarcodeType.ITF;
                case VuBarcodeType.QRCODE:
                    return BarcodeBehaviour.BarcodeType.QRCODE;
                case VuBarcodeType.DATAMATRIX:
                    return BarcodeBehaviour.BarcodeType.DATAMATRIX;
                case VuBarcodeType.AZTEC:
                    return BarcodeBehaviour.BarcodeType.AZTEC;
                case VuBarcodeType.PDF417:
                    return BarcodeBehaviour.BarcodeType.PDF417;
                case VuBarcodeType.MICROQRCODE:
                    return BarcodeBehaviour.BarcodeType.MICROQRCODE;
                default:
                    // A value with no case, including an integer cast to VuBarcodeType, throws
                    // ArgumentOutOfRangeException naming the parameter and carrying the value.
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }
    }
}
