// Stand-in for Unity: the uGUI components the scripts touch (Text, Button, InputField).
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Base of the UI components.
    /// </summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
    }
}

namespace UnityEngine.UI
{
    /// <summary>
    /// Base of the UI components that show something.
    /// </summary>
    public abstract class Graphic : UIBehaviour
    {
    }

    /// <summary>
    /// A Graphic that masks can clip.
    /// </summary>
    public abstract class MaskableGraphic : Graphic
    {
    }

    /// <summary>
    /// A label showing a string.
    /// </summary>
    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = string.Empty;
    }

    /// <summary>
    /// Base of the UI controls a user can operate.
    /// </summary>
    public class Selectable : UIBehaviour
    {
        /// <summary>
        /// Whether the control takes input; true unless turned off.
        /// </summary>
        public bool interactable { get; set; } = true;
    }

    /// <summary>
    /// A push button.
    /// </summary>
    public class Button : Selectable
    {
    }

    /// <summary>
    /// A text field the user types into.
    /// </summary>
    public class InputField : Selectable
    {
        /// <summary>
        /// The text typed so far.
        /// </summary>
        public string text { get; set; } = string.Empty;
    }
}
