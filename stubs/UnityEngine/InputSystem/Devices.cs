// Stand-in for Unity: the Input System package's devices and controls that the scripts read.
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Base of devices and their controls.
    /// </summary>
    public abstract class InputControl
    {
    }

    /// <summary>
    /// A control with a value of type TValue. The stand-in reads no hardware: the value is the one
    /// the host last set.
    /// </summary>
    public abstract class InputControl<TValue> : InputControl where TValue : struct
    {
        /// <summary>
        /// The host's part: the control's current value.
        /// </summary>
        public TValue value { get; set; }

        public TValue ReadValue()
        {
            return value;
        }
    }

    /// <summary>
    /// A device: a control made of controls.
    /// </summary>
    public abstract class InputDevice : InputControl
    {
    }

    /// <summary>
    /// A device that points at a screen position.
    /// </summary>
    public abstract class Pointer : InputDevice
    {
        /// <summary>
        /// The screen position in pixels.
        /// </summary>
        public Vector2Control position { get; } = new Vector2Control();
    }

    /// <summary>
    /// A mouse. There is none unless the host sets one.
    /// </summary>
    public class Mouse : Pointer
    {
        /// <summary>
        /// The mouse in use, or null; the host's part sets it.
        /// </summary>
        public static Mouse current { get; set; }

        public ButtonControl leftButton { get; } = new ButtonControl();
    }

    /// <summary>
    /// A touchscreen. There is none unless the host sets one.
    /// </summary>
    public class Touchscreen : Pointer
    {
        /// <summary>
        /// The touchscreen in use, or null; the host's part sets it.
        /// </summary>
        public static Touchscreen current { get; set; }

        /// <summary>
        /// The host's part: the touches on the screen this frame, first one first.
        /// </summary>
        public EnhancedTouch.Touch[] touches { get; set; } = new EnhancedTouch.Touch[0];
    }
}

namespace UnityEngine.InputSystem.Controls
{
    /// <summary>
    /// A button.
    /// </summary>
    public class ButtonControl : InputControl<float>
    {
        /// <summary>
        /// Whether the button went down this frame; the host's part sets it.
        /// </summary>
        public bool wasPressedThisFrame { get; set; }
    }

    /// <summary>
    /// A 2D value, such as a pointer position.
    /// </summary>
    public class Vector2Control : InputControl<Vector2>
    {
    }
}
