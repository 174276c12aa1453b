/*
 * Holds a barcode observation's info as a single int id.
 */
namespace Vuforia
{
    internal struct VuBarcodeObservationInfo
    {
        public int id;
    }
}
