// Stand-in for Unity: the yield instructions of coroutines, and the Coroutine handle.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Host;

namespace UnityEngine
{
    /// <summary>
    /// Base of what a coroutine can yield to wait.
    /// </summary>
    public class YieldInstruction
    {
    }

    /// <summary>
    /// A running coroutine. Yielding null (or any other value) waits for the next frame;
    /// WaitForSeconds waits until Time.time has advanced that far; WaitForEndOfFrame waits for the
    /// end of the frame; a yielded IEnumerator (a CustomYieldInstruction such as WaitUntil too)
    /// runs to its end first; a yielded Coroutine is waited for.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
        object mWait;
        int mWaitFrame;
        float mWakeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Routine = routine;
            mStack.Push(routine);
        }

        internal MonoBehaviour Owner { get; }

        /// <summary>The enumerator the coroutine was started with.</summary>
        internal IEnumerator Routine { get; }

        internal bool IsDone { get; private set; }

        internal void Stop()
        {
            IsDone = true;
        }

        /// <summary>
        /// Whether the coroutine may go on now: at the end of the frame only what waits for it,
        /// otherwise what has waited a frame (and its time, or its coroutine).
        /// </summary>
        internal bool IsReady(bool endOfFrame, int frame, float time)
        {
            if (IsDone || (mWait is WaitForEndOfFrame) != endOfFrame)
            {
                return false;
            }
            if (mWait is Coroutine awaited)
            {
                return awaited.IsDone;
            }
            if (mWait is WaitForSeconds)
            {
                return frame > mWaitFrame && time >= mWakeTime;
            }
            return endOfFrame || frame > mWaitFrame;
        }

        /// <summary>
        /// Runs the coroutine to its next yield instruction. An exception ends it and is logged.
        /// </summary>
        internal void Step()
        {
            while (!IsDone)
            {
                IEnumerator top = mStack.Peek();
                bool hasMore;
                try
                {
                    hasMore = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    IsDone = true;
                    return;
                }
                if (IsDone)
                {
                    return;
                }
                if (!hasMore)
                {
                    mStack.Pop();
                    if (mStack.Count == 0)
                    {
                        IsDone = true;
                    }
                    continue;
                }

                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    mStack.Push(nested);
                    continue;
                }
                mWait = current;
                mWaitFrame = Player.FrameCount;
                if (current is WaitForSeconds wait)
                {
                    mWakeTime = Time.time + wait.Seconds;
                }
                return;
            }
        }
    }

    /// <summary>
    /// A finished asynchronous operation: the stand-in completes its operations before returning
    /// them, so yielding one waits one frame.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
    }

    /// <summary>
    /// Waits the given number of seconds of Time.time; one instance can be yielded again and again.
    /// </summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }

        internal float Seconds { get; }
    }

    /// <summary>
    /// Waits until the end of the frame, after every Update, LateUpdate and OnRenderObject.
    /// </summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// A yield instruction that keeps the coroutine waiting, frame after frame, while keepWaiting.
    /// </summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext()
        {
            return keepWaiting;
        }

        /// <summary>
        /// A yield instruction has no start to go back to.
        /// </summary>
        public void Reset()
        {
            throw new NotSupportedException("A yield instruction cannot be reset.");
        }
    }

    /// <summary>
    /// Waits until the predicate is true; it is checked once per frame after Update.
    /// </summary>
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> mPredicate;

        public WaitUntil(Func<bool> predicate)
        {
            mPredicate = predicate;
        }

        public override bool keepWaiting => !mPredicate();
    }
}
