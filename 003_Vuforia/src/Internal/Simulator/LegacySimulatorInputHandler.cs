/*
 * Turns legacy Input Manager state into simulator movement. Key bindings are read from editor
 * prefs once, at construction. Held keys become a normalized direction, right-button drags give
 * mouse axis deltas, and a configurable key signals sprinting.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Vuforia.Internal.Simulator
{
    internal class LegacySimulatorInputHandler : ISimulatorInputHandler
    {
        const int TURN_MOUSE_BUTTON = 1;
        const string MOUSE_X = "Mouse X";
        const string MOUSE_Y = "Mouse Y";

        /// <summary>
        /// Editor pref names for each movement direction; the key code stored under each name is
        /// what gets polled, not the name itself.
        /// </summary>
        static readonly Dictionary<string, Vector3> sDirections = new Dictionary<string, Vector3>
        {
            ["Vuforia Move Forward Button"] = Vector3.forward,
            ["Vuforia Move Backwards Button"] = Vector3.back,
            ["Vuforia Move Right Button"] = Vector3.right,
            ["Vuforia Move Left Button"] = Vector3.left,
            ["Vuforia Move Upwards Button"] = Vector3.up,
            ["Vuforia Move Downwards Button"] = Vector3.down
        };

        readonly Dictionary<KeyCode, Vector3> mKeyMappings = new Dictionary<KeyCode, Vector3>();
        readonly KeyCode mSprint;
        
        public LegacySimulatorInputHandler()
        {
            foreach (KeyValuePair<string,Vector3> kv in sDirections)
            {
                var keyCode = PlayModeEditorUtility.Instance.GetEditorPrefAsKeyCode(kv.Key);
                // The map is keyed by KeyCode, so two prefs bound to the same key leave a single
                // entry, and that key moves in only one direction.
                mKeyMappings[keyCode] = kv.Value;
            }

            mSprint = PlayModeEditorUtility.Instance.GetEditorPrefAsKeyCode("Vuforia Accelerated Moving Button");
        }

        public Vector3 GetInputDirection()
        {
            Vector3 direction = Vector3.zero;

            foreach (KeyValuePair<KeyCode, Vector3> kv in mKeyMappings)
            {
                if (Input.GetKey(kv.Key))
                {
                    direction += kv.Value;
                }
            }
            
            // Opposite keys cancel out. Forward plus right gives (1,0,1), which normalizes to
            // about (0.71,0,0.71), so diagonal movement is no faster.
            return direction.normalized;
        }

        public Vector2 GetMouseMovement()
        {
            return Input.GetMouseButton(TURN_MOUSE_BUTTON) ? new Vector2(Input.GetAxis(MOUSE_X), Input.GetAxis(MOUSE_Y)) : Vector2.zero;
        }

        public bool IsSprinting() => Input.GetKey(mSprint);
    }
}
