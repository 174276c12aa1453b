/*
 * Declares a disposable collection of IVuHitTest results that is indexed by int, with Size as its
 * count.
 */
using System;

namespace Vuforia
{
    internal interface IVuHitTestResults : IDisposable
    {
        int Size { get; }

        IVuHitTest this[int index] { get; }
    }
}
