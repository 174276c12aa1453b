// Stand-in for Unity: the host's part, the synchronization context of Unity's main thread, whose posted callbacks run in the frames.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine.Host
{
    /// <summary>
    /// Unity's main thread has a synchronization context: the scripts see it as
    /// SynchronizationContext.Current while their messages and coroutines run, and the callbacks
    /// posted to it, from any thread, run on the main thread in the next frame, after the Update pass.
    /// </summary>
    public static partial class Player
    {
        static readonly MainThreadContext sMainThreadContext = new MainThreadContext();

        #region PRIVATE_METHODS

        /// <summary>
        /// Invokes a script's method with the main thread's context current.
        /// </summary>
        static void InvokeOnMainThread(Action invocation)
        {
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(sMainThreadContext);
            try
            {
                invocation();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        static void RunPostedCallbacks()
        {
            InvokeOnMainThread(sMainThreadContext.RunPosted);
        }

        #endregion // PRIVATE_METHODS
    }

    /// <summary>
    /// Queues the posted callbacks until the player runs them; an exception a callback throws is
    /// logged, as Unity does.
    /// </summary>
    internal sealed class MainThreadContext : SynchronizationContext
    {
        readonly Queue<KeyValuePair<SendOrPostCallback, object>> mPosted = new Queue<KeyValuePair<SendOrPostCallback, object>>();

        public override void Post(SendOrPostCallback callback, object state)
        {
            lock (mPosted)
            {
                mPosted.Enqueue(new KeyValuePair<SendOrPostCallback, object>(callback, state));
            }
        }

        /// <summary>
        /// Runs the callbacks posted so far; those they post wait for the next frame.
        /// </summary>
        internal void RunPosted()
        {
            KeyValuePair<SendOrPostCallback, object>[] posted;
            lock (mPosted)
            {
                posted = mPosted.ToArray();
                mPosted.Clear();
            }
            foreach (KeyValuePair<SendOrPostCallback, object> callback in posted)
            {
                try
                {
                    callback.Key(callback.Value);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal void Clear()
        {
            lock (mPosted)
            {
                mPosted.Clear();
            }
        }
    }
}
