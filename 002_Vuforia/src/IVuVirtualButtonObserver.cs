using System;

namespace Vuforia
{
    /// <summary>
    /// Observer of a virtual button on an image target; its observations report whether the
    /// button area is covered.
    /// </summary>
    internal interface IVuVirtualButtonObserver : IVuObserver, IDisposable
    {
        VuVirtualButtonSensitivity Sensitivity { get; }
        VuRectangle Area { get; }

        /// <summary>
        /// Native handle of the image target observer the button belongs to.
        /// </summary>
        IntPtr AssociatedObserver { get; }

        bool SetSensitivity(VuVirtualButtonSensitivity sensitivity);
        bool SetArea(VuRectangle area);
    }
}
