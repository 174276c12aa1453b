/*
 * Declares one generic method that takes a Func<T> and returns a T.
 */
using System;

namespace Vuforia.Internal.Core
{
    interface IUnityMainThreadTaskScheduler
    {
        T RunOnMainThread<T>(Func<T> func);
    }
}
