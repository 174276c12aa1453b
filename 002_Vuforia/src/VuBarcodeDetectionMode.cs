/*
 * Chooses single or multiple barcode detection, numbered 1 and 2, with no member at 0.
 */
namespace Vuforia
{
    internal enum VuBarcodeDetectionMode
    {
        SINGLE = 1,
        MULTIPLE = 2
    }
}
