using System;
using System.Collections.Generic;

namespace Vuforia
{
    /// <summary>
    /// Observer that detects barcodes of the configured types.
    /// </summary>
    internal interface IVuBarcodeObserver : IVuObserver, IDisposable
    {
        IList<VuBarcodeType> ObservedTypes { get; }
        VuBarcodeDetectionMode DetectionMode { get; }
    }
}
