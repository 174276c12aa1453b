/*
 * Legacy Input Manager version of the anchor reader, with the same false and Vector2.zero result
 * when there is no press or UI is selected.
 */
using UnityEngine;
using Vuforia.UnityRuntimeCompiled;

namespace Vuforia
{
    internal class LegacyAnchorInputReader : IAnchorInputReader
    {
        public void Enable(bool enable)
        {
            // no-op
        }

        public bool TryGetMouseDownPosition(out Vector2 screenPosition)
        {
            // Button 0 is the left button, and it counts only in the frame it goes down.
            bool mouseDown = Input.GetMouseButtonDown(0);
            mouseDown &= !UnityRuntimeCompiledFacade.Instance.IsUnityUICurrentlySelected();

            screenPosition = mouseDown ? (Vector2)Input.mousePosition : Vector2.zero;
            return mouseDown;
        }

        public bool TryGetScreenTappedPosition(out Vector2 screenPosition)
        {
            // A touch counts as a tap in the frame the first touch begins, unlike the Input System
            // reader, which relies on isTap.
            bool screenTapped = Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began;
            screenTapped &= !UnityRuntimeCompiledFacade.Instance.IsUnityUICurrentlySelected();

            screenPosition = screenTapped ? Input.GetTouch(0).position : Vector2.zero;
            return screenTapped;
        }
    }
}
