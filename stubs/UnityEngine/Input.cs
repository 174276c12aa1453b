// Stand-in for Unity: the legacy Input Manager, reporting the input the host set.
using UnityEngine.Host;

namespace UnityEngine
{
    /// <summary>
    /// Keys, mouse, axes and touches as the host set them (Player.SetKey, SetMouseButton,
    /// SetAxis, MousePosition, Touches).
    /// </summary>
    public static class Input
    {
        public static Vector3 mousePosition => Player.MousePosition;

        public static int touchCount => Player.Touches.Length;

        public static Touch GetTouch(int index)
        {
            return Player.Touches[index];
        }

        public static bool GetKey(KeyCode key)
        {
            return Player.IsKeyHeld(key);
        }

        public static bool GetMouseButton(int button)
        {
            return Player.IsMouseButtonHeld(button);
        }

        /// <summary>True in the frame the button went down.</summary>
        public static bool GetMouseButtonDown(int button)
        {
            return Player.IsMouseButtonDown(button);
        }

        /// <summary>The value the host set for the axis; 0 otherwise.</summary>
        public static float GetAxis(string axisName)
        {
            return Player.GetAxis(axisName);
        }
    }

    /// <summary>
    /// One finger on the screen.
    /// </summary>
    public struct Touch
    {
        public Vector2 position { get; set; }

        public TouchPhase phase { get; set; }
    }
}
