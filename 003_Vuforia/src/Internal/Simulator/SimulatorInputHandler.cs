/*
 * Reads the simulator's movement keys, sprint key and mouse-look input from Unity's Input class.
 * Key bindings are read from editor prefs once, at construction.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia.Internal.Simulator
{
	internal class SimulatorInputHandler : ISimulatorInputHandler
	{
		/// <summary>
		/// Mouse button 1 is the right button in Unity.
		/// </summary>
		private const int TURN_MOUSE_BUTTON = 1;
		private const string MOUSE_X = "Mouse X";
		private const string MOUSE_Y = "Mouse Y";

		private static readonly Dictionary<string, Vector3> sDirections = new Dictionary<string, Vector3>
		{
			{ "Vuforia Move Forward Button", Vector3.forward },
			{ "Vuforia Move Backwards Button", Vector3.back },
			{ "Vuforia Move Right Button", Vector3.right },
			{ "Vuforia Move Left Button", Vector3.left },
			{ "Vuforia Move Upwards Button", Vector3.up },
			{ "Vuforia Move Downwards Button", Vector3.down },
		};

		private readonly KeyCode mSprint;
		private readonly Dictionary<KeyCode, Vector3> mKeyMappings = new Dictionary<KeyCode, Vector3>();

		public SimulatorInputHandler()
		{
			foreach (KeyValuePair<string, Vector3> dir in sDirections)
			{
				var key = PlayModeEditorUtility.Instance.GetEditorPrefAsKeyCode(dir.Key);
				// Dictionary.Add throws if two directions are bound to the same key.
				mKeyMappings.Add(key, dir.Value);
			}

			mSprint = PlayModeEditorUtility.Instance.GetEditorPrefAsKeyCode("Vuforia Accelerated Moving Button");
		}

		public Vector3 GetInputDirection()
		{
			Vector3 direction = Vector3.zero;

			foreach (KeyValuePair<KeyCode, Vector3> keyMap in mKeyMappings)
			{
				if (Input.GetKey(keyMap.Key))
				{
					direction += keyMap.Value;
				}
			}

			// Pressed directions are summed and then normalized. Forward plus right gives about
			// (0.71, 0, 0.71), and opposite keys cancel to zero, which stays zero.
			return direction.normalized;
		}

		public Vector2 GetMouseMovement()
		{
			return new Vector2(Input.GetAxis(MOUSE_X), Input.GetAxis(MOUSE_Y));
		}

		public bool IsSprinting()
		{
			return Input.GetKey(mSprint);
		}

		public bool IsMouseButtonDown()
		{
			return Input.GetMouseButton(TURN_MOUSE_BUTTON);
		}
	}
}
