// Stand-in for Unity: MonoBehaviour, the base of scripts, which receive messages and run coroutines.
using System.Collections;
using UnityEngine.Host;

namespace UnityEngine
{
    /// <summary>
    /// The base of scripts. The player calls its messages (Awake, OnEnable, Start, Update,
    /// LateUpdate, OnRenderObject, OnApplicationPause, OnDisable, OnDestroy) by name, whatever
    /// their access, the most derived declaration first. Coroutines run until they end, are
    /// stopped, or the GameObject is deactivated or destroyed; disabling the script does not stop
    /// them.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Runs the routine up to its first yield at once, then resumes it each frame as its yield
        /// instruction allows. An inactive GameObject starts nothing and gets null.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: the routine is null.");
                return null;
            }
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            Player.AddCoroutine(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.Owner == this)
            {
                routine.Stop();
            }
        }

        /// <summary>
        /// Stops the coroutine of this behaviour that was started with this enumerator.
        /// </summary>
        public void StopCoroutine(IEnumerator routine)
        {
            Player.StopCoroutines(this, routine);
        }

        public void StopAllCoroutines()
        {
            Player.StopCoroutines(this);
        }
    }
}
