/*
 * Reads a left-click or the first touch's tap position through the Input System. Each Try method
 * returns false with Vector2.zero when there was no press or when IsUnityUICurrentlySelected
 * returns true, so presses aimed at UI are not passed on.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.EnhancedTouch;
using Touch = UnityEngine.InputSystem.EnhancedTouch.Touch;
using Vuforia.UnityRuntimeCompiled;

namespace Vuforia
{
    internal class AnchorInputReader : IAnchorInputReader
    {
        public void Enable(bool enable)
        {
            // Without a touchscreen, enhanced touch support is left in whatever state it already
            // has.
            if (Touchscreen.current == null)
            {
                return;
            }

            if (enable)
            {
                EnhancedTouchSupport.Enable();
            }
            else
            {
                EnhancedTouchSupport.Disable();
            }
        }

        public bool TryGetMouseDownPosition(out Vector2 screenPosition)
        {
            var mouseDown = Mouse.current.leftButton.wasPressedThisFrame;
            mouseDown &= !UnityRuntimeCompiledFacade.Instance.IsUnityUICurrentlySelected();
            screenPosition = mouseDown ? Mouse.current.position.ReadValue() : Vector2.zero;
            return mouseDown;
        }

        public bool TryGetScreenTappedPosition(out Vector2 screenPosition)
        {
            // Only the first active touch is examined, so a tap from a second finger is ignored.
            var tapped = Touch.activeTouches.Count > 0 && Touch.activeTouches[0].isTap;
            tapped &= !UnityRuntimeCompiledFacade.Instance.IsUnityUICurrentlySelected();
            screenPosition = tapped ? Touch.activeTouches[0].screenPosition : Vector2.zero;
            return tapped;
        }
    }
}
