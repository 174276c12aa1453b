/*
 * Lists barcode creation errors. NONE is 0, the default value, and OBSERVED_TYPES_EMPTY is a
 * separate failure.
 */
namespace Vuforia
{
    internal enum VuBarcodeCreationError
    {
        NONE = 0,
        INTERNAL = 1,
        OBSERVED_TYPES_EMPTY = 2
    }
}
