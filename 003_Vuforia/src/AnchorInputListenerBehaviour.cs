/*
 * Turns a new touch or a left mouse click into a screen-position event each frame, but only while
 * Vuforia is running. Update checks the first touch before the mouse, so a frame with both reports
 * only the touch, and both checks ignore input while the facade reports a selected Unity UI
 * element.
 */
using UnityEngine;
using UnityEngine.Events;
using Vuforia.UnityRuntimeCompiled;

namespace Vuforia
{
    public class AnchorInputListenerBehaviour : SmartTerrainBehaviour
    {
        [HideInInspector]
        [SerializeField]
        bool mDisplayAdvanced;

        [System.Serializable]
        public class InputReceivedEvent : UnityEvent<Vector2> { };

        public InputReceivedEvent OnInputReceivedEvent;

        private void Update()
        {
            if (!VuforiaApplication.Instance.IsRunning)
            {
                return;
            }

            Vector2 screenPosition;

            if (TryGetScreenTappedPosition(out screenPosition) ||
                TryGetMouseDownPosition(out screenPosition))
            {
                if (OnInputReceivedEvent != null)
                {
                    OnInputReceivedEvent.Invoke(screenPosition);
                }
            }
        }

        private static bool TryGetMouseDownPosition(out Vector2 screenPosition)
        {
            var success = Input.GetMouseButtonDown(0);
            // Clears success while a Unity UI element is selected, so clicking a button does not
            // also raise the event.
            success &= !UnityRuntimeCompiledFacade.Instance.IsUnityUICurrentlySelected();
            screenPosition = success ? (Vector2)Input.mousePosition : Vector2.zero;
            return success;
        }

        private static bool TryGetScreenTappedPosition(out Vector2 screenPosition)
        {
            // Only the Began phase of the first touch counts, so a held finger fires once rather
            // than every frame.
            var success = Input.touchCount > 0
                && Input.GetTouch(0).phase == TouchPhase.Began
                && !UnityRuntimeCompiledFacade.Instance.IsUnityUICurrentlySelected();

            screenPosition = success ? Input.GetTouch(0).position : Vector2.zero;
            return success;
        }
    }
}
