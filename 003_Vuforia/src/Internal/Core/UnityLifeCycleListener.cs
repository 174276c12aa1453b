/*
 * Forwards Unity's life-cycle messages and application pause to C# events, raising each one
 * through InvokeWithExceptionHandling. Update also raises OnOrientationChanged whenever
 * Screen.orientation differs from the last value seen. Awake records the Unity synchronization
 * context and subscribes to editor pause changes, and OnDestroy removes that subscription.
 */
using System;
using UnityEngine;
using Vuforia.Utility;
using Vuforia.Utility.ExtensionMethods;

namespace Vuforia.Internal.Core
{
    /// <summary>
    /// A MonoBehaviour to receive the game objects' life cycle events from Unity.
    /// </summary>
    class UnityLifeCycleListener : MonoBehaviour, IUnityLifeCycleListener
    {
        /// <summary>
        /// Null until the first Update, so the first Update always sees a difference and reports
        /// the current orientation.
        /// </summary>
        ScreenOrientation? mScreenOrientation = null;
        bool mEditorPaused;

        public event Action AwakeEvent;
        public event Action OnEnableEvent;
        public event Action StartEvent;
        public event Action UpdateEvent;
        public event Action<bool> OnApplicationPauseEvent;
        public event Action OnDisableEvent;
        public event Action OnApplicationQuitDestroyEvent;
        public event Action<ScreenOrientation> OnOrientationChanged;

        /// <summary>
        /// The context of the thread Unity runs the messages on, taken in Awake.
        /// </summary>
        public System.Threading.SynchronizationContext UnitySynchronizationContext { get; private set; }

        protected virtual void Awake()
        {
            UnitySynchronizationContext = System.Threading.SynchronizationContext.Current;
            AwakeEvent?.InvokeWithExceptionHandling();

            PlayModeEditorUtility.Instance.EditorPauseStateChanged += OnApplicationPause;
        }

        void OnEnable()
        {
            OnEnableEvent?.InvokeWithExceptionHandling();
        }

        void Start()
        {
            StartEvent?.InvokeWithExceptionHandling();
        }

        void Update()
        {
            // The orientation is checked before UpdateEvent, so Update listeners run after any
            // orientation change has already been announced.
            UpdateOrientation();
            UpdateEvent?.InvokeWithExceptionHandling();
        }

        void UpdateOrientation()
        {
            if (mScreenOrientation != Screen.orientation)
            {
                mScreenOrientation = Screen.orientation;
                OnOrientationChanged?.InvokeWithExceptionHandling(mScreenOrientation.Value);
            }
        }

        /// <summary>
        /// Serves both Unity's OnApplicationPause message and the editor pause-state event
        /// subscribed in Awake.
        /// </summary>
        void OnApplicationPause(bool pause)
        {
            OnApplicationPauseEvent?.InvokeWithExceptionHandling(pause);
        }

        void OnDisable()
        {
            OnDisableEvent?.InvokeWithExceptionHandling();
        }

        void OnDestroy()
        {
            OnApplicationQuitDestroyEvent?.InvokeWithExceptionHandling();

            PlayModeEditorUtility.Instance.EditorPauseStateChanged -= OnApplicationPause;
        }
    }
}
