namespace Vuforia
{
    /// <summary>
    /// Barcode scanning component. It names the symbologies that barcode observations report.
    /// </summary>
    public class BarcodeBehaviour : VuforiaMonoBehaviour
    {
        #region NESTED
        /// <summary>
        /// Supported symbologies, numbered as the engine numbers them.
        /// </summary>
        public enum BarcodeType
        {
            UPCA = 1,
            UPCE = 2,
            EAN8 = 3,
            EAN13 = 4,
            CODE39 = 5,
            CODE93 = 6,
            CODE128 = 7,
            CODABAR = 8,
            ITF = 9,
            QRCODE = 10,
            DATAMATRIX = 11,
            AZTEC = 12,
            PDF417 = 13,
            MICROQRCODE = 14
        }
        #endregion // NESTED
    }
}
