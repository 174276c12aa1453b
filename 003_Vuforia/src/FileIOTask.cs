/*
 * Base for tasks that run against an opened zip handle: a subclass's Execute reports through
 * SetDone or SetFailed, which raise the matching event. Cancel suppresses only the completed
 * event; a failure is still raised after cancelling.
 */
using System;

namespace Vuforia
{
    abstract class FileIOTask
    {
        internal delegate void OnTaskCompleted(object result);
        internal delegate void OnTaskFailed();

        volatile bool mIsCanceled;

        internal string FileName { get; set; }

        internal event OnTaskCompleted OnTaskCompletedEvent;
        internal event OnTaskFailed OnTaskFailedEvent;

        internal abstract void Execute(IntPtr zipHandle);

        internal void Cancel()
        {
            mIsCanceled = true;
        }

        protected void SetDone(object result)
        {
            if (!mIsCanceled)
            {
                OnTaskCompletedEvent?.Invoke(result);
            }
        }

        protected void SetFailed()
        {
            OnTaskFailedEvent?.Invoke();
        }
    }
}
