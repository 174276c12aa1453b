/*
 * Declares a disposable observer that exposes a Requesting flag and registers an observation
 * handler, a query-error handler and client data in one call.
 */
using System;

namespace Vuforia
{
    internal interface IVuCloudImageTargetObserver : IVuObserver, IDisposable
    {
        bool Requesting { get; }

        bool RegisterHandlers(VuCloudImageTargetObservationsHandler observationHandler,
            VuCloudImageTargetQueryErrorHandler errorHandler, object clientData);
    }
}
