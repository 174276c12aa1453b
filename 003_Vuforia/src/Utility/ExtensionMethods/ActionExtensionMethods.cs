/*
 * Lets Action, Action<T> and Action<T1, T2> be invoked one subscriber at a time. Each delegate in
 * the invocation list is called inside its own try block, and an exception it throws is passed to
 * LogException before the loop goes on to the next.
 */
using System;
using Vuforia.Internal.Utility;

namespace Vuforia.Utility.ExtensionMethods
{
    /// <summary>
    /// Raises events so that an exception thrown by one subscriber is logged and neither stops the
    /// other subscribers nor the code that raised the event.
    /// </summary>
    internal static class ActionExtensionMethods
    {
        public static void InvokeWithExceptionHandling(this Action action)
        {
            // Subscribers run in the order they were combined. The action must not be null: an
            // event without subscribers is null, and GetInvocationList on it throws before any
            // handler runs.
            foreach (var handler in action.GetInvocationList())
            {
                try
                {
                    ((Action)handler)();
                }
                catch (Exception e)
                {
                    LogException(e);
                }
            }
        }

        public static void InvokeWithExceptionHandling<T>(this Action<T> action, T arg)
        {
            // Same walk as above, with every handler given the same arg.
            foreach (var handler in action.GetInvocationList())
            {
                try
                {
                    ((Action<T>)handler)(arg);
                }
                catch (Exception e)
                {
                    LogException(e);
                }
            }
        }

        public static void InvokeWithExceptionHandling<T1, T2>(this Action<T1, T2> action, T1 arg1, T2 arg2)
        {
            // Same walk again, with both arguments passed to every handler.
            foreach (var handler in action.GetInvocationList())
            {
                try
                {
                    ((Action<T1, T2>)handler)(arg1, arg2);
                }
                catch (Exception e)
                {
                    LogException(e);
                }
            }
        }

        internal static void LogException(Exception e)
        {
            // String concatenation calls the exception's ToString, so the logged text includes its
            // type, message and stack trace.
            Log.Error("Exception in an SDK callback: " + e);
        }
    }
}
