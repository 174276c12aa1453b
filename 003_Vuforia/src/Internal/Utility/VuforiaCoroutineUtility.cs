/*
 * A MonoBehaviour that runs a coroutine under a time limit and reports through onComplete whether
 * the limit was reached.
 */
using UnityEngine;
using System;
using System.Collections;

namespace Vuforia.Internal.Utility
{
    internal class VuforiaCoroutineUtility : MonoBehaviour
    {
        public Coroutine StartCoroutineWithTimeout(
            IEnumerator routine,
            float timeout,
            Action<bool> onComplete = null
        )
        {
            return StartCoroutine(RunCoroutineWithTimeout(routine, timeout, onComplete));
        }

        static IEnumerator RunCoroutineWithTimeout(
            IEnumerator routine,
            float timeout,
            Action<bool> onComplete = null
        )
        {
            // Only game time that passes while a yielded value is pending counts against the
            // limit. With a timeout of 1 and steps taking 0.6 and 0.5 seconds, the timer goes to
            // 0.4 and then -0.1, the loop stops and onComplete gets true. A timeout of 0 or less
            // runs no step and reports true.
            float timer = timeout;
            // The timer is checked before MoveNext, so no step of the routine runs after the
            // timeout has expired.
            while (timer > 0f && routine.MoveNext())
            {
                float start = Time.time;
                yield return routine.Current;
                timer -= Time.time - start;
            }

            bool timeoutOccurred = timer <= 0f;
            // A routine that finishes with time left reports false. If the coroutine is stopped
            // from outside, this line is never reached.
            onComplete?.Invoke(timeoutOccurred);
        }
    }
}
