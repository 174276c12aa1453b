/*
 * Runs each task queued to it on one dedicated background thread, in queue order, until the
 * cancellation token fires. Queued tasks go into a blocking collection that the thread drains.
 * Cancellation ends the drain loop and the thread, and any task queued afterwards is dropped.
 * Inline execution is allowed only for tasks not yet queued, and only when it is requested from
 * that thread itself.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Vuforia
{

    /// <summary>
    /// TaskScheduler to schedule all the async observers to one separate thread
    /// </summary>
    internal sealed class SingleThreadTaskScheduler : TaskScheduler
    {

        /// <summary>
        /// ThreadStatic, so it is true only on the worker thread while its loop runs and false on
        /// every other thread; this limits inlining to the worker.
        /// </summary>
        [ThreadStatic]
        private static bool mIsExecuting;

        private readonly CancellationToken mCancellationToken;

        private readonly BlockingCollection<Task> mTaskQueue;

        private readonly Thread mThread;

        public SingleThreadTaskScheduler(CancellationToken cancellationToken)
        {
            mCancellationToken = cancellationToken;
            mTaskQueue = new BlockingCollection<Task>();
            // The thread is marked as a background thread, so it does not keep the process alive
            // at exit.
            mThread = new Thread(RunOnCurrentThread)
            {
                Name = "Async Observer Creation Thread",
                IsBackground = true
            };
            mThread.Start();
        }

        public override int MaximumConcurrencyLevel => 1;

        private void RunOnCurrentThread()
        {
            mIsExecuting = true;
            try
            {
                // Blocks while the queue is empty; cancelling the token makes the enumeration
                // throw OperationCanceledException, which ends the loop.
                foreach (Task t in mTaskQueue.GetConsumingEnumerable(mCancellationToken))
                {
                    TryExecuteTask(t);
                }
            }
            catch (OperationCanceledException)
            {
                // Cancelling is how the thread is stopped; the exception must not escape the thread.
            }
            finally
            {
                mIsExecuting = false;
            }
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            // Returns a snapshot list of the tasks still waiting, not a live view of the queue.
            return mTaskQueue.ToList();
        }

        protected override void QueueTask(Task task)
        {
            try
            {
                mTaskQueue.Add(task, mCancellationToken);
            }
            catch (OperationCanceledException)
            {
                // Scheduler cancelled, ignore this task
            }
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            // A task that is already queued is left for the worker loop, so it is never executed
            // twice.
            if (taskWasPreviouslyQueued)
            {
                return false;
            }

            return mIsExecuting && TryExecuteTask(task);
        }

    }

}
