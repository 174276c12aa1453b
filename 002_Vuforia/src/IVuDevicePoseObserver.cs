/*
 * Declares a disposable observer with a StaticMode flag, read through a property and changed
 * through SetStaticMode.
 */
using System;

namespace Vuforia
{
    internal interface IVuDevicePoseObserver : IVuObserver, IDisposable
    {
        bool StaticMode { get; }

        bool SetStaticMode(bool value);
    }
}
