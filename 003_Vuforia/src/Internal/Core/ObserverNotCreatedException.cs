using System;

namespace Vuforia.Internal.Core
{
    /// <summary>
    /// Thrown when the engine refuses to create an observer; the message names the observer and
    /// the engine's creation error.
    /// </summary>
    internal class ObserverNotCreatedException<T> : Exception
    {
        public ObserverNotCreatedException(T error, string observerName)
            : base($"Failed to create {observerName}: {error}")
        {
        }
    }
}
