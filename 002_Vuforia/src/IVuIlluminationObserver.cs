using System;

namespace Vuforia
{
    /// <summary>
    /// Observer of the scene lighting; it has no settings of its own.
    /// </summary>
    internal interface IVuIlluminationObserver : IVuObserver, IDisposable
    {
    }
}
