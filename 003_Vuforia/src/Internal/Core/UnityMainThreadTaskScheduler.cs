using System;
using System.Threading;

namespace Vuforia.Internal.Core
{
    class UnityMainThreadTaskScheduler : IUnityMainThreadTaskScheduler
    {
        readonly IUnityLifeCycleListener mUnityLifeCycleListener;

        public UnityMainThreadTaskScheduler(IUnityLifeCycleListener unityLifeCycleListener)
        {
            mUnityLifeCycleListener = unityLifeCycleListener;
        }

        /// <summary>
        /// Runs func on the Unity main thread and returns its result, blocking the calling thread
        /// until that result exists.
        /// </summary>
        public T RunOnMainThread<T>(Func<T> func)
        {
            // Already on the main thread, so func runs inline; posting and then waiting here would
            // block the main thread against its own queued callback and never return.
            if (mUnityLifeCycleListener.UnitySynchronizationContext == SynchronizationContext.Current)
                return func();

            var syncObject = new object();
            T res = default;
            var done = false;
            System.Runtime.ExceptionServices.ExceptionDispatchInfo error = null;
            // The callback is posted to the Unity context and this thread then blocks until it
            // signals, so a caller that is not on the main thread waits for the result instead of
            // getting the default value.
            mUnityLifeCycleListener.UnitySynchronizationContext.Post((state) =>
            {
                // An exception thrown by func is handed to the waiting thread, which is woken
                // either way.
                try
                {
                    res = func();
                }
                catch (Exception e)
                {
                    error = System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e);
                }

                lock (syncObject)
                {
                    done = true;
                    Monitor.Pulse(syncObject);
                }
            }, null);

            // The flag is checked under the same lock, so a callback that pulses before this
            // thread reaches Wait is not missed.
            lock (syncObject)
            {
                while (!done)
                {
                    Monitor.Wait(syncObject);
                }
            }

            error?.Throw();
            return res;
        }
    }
}
