/*
 * Declares the disposable observer base: an int Id, an observer type, and an Activated flag that
 * Activate and Deactivate change.
 */
using System;

namespace Vuforia
{
    internal interface IVuObserver : IDisposable
    {
        int Id { get; }
        VuObserverType ObserverType { get;  }
        bool Activated { get; }

        bool Activate();
        bool Deactivate();
    }
}
