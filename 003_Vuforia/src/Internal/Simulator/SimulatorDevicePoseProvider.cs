/*
 * Moves and turns the simulator's camera object each frame from keyboard and mouse input. Yaw and
 * pitch are stored separately and rebuilt into a rotation every frame. Movement follows the
 * object's current orientation, and sprinting doubles the speed.
 */
using UnityEngine;

namespace Vuforia.Internal.Simulator
{
	internal class SimulatorDevicePoseProvider : MonoBehaviour
	{
		private const float RUNNING_SPEED_MULTIPLIER = 2.0f;
		private const float MAX_PITCH_UP = -89f;
		private const float MAX_PITCH_DOWN = 89f;

		/// <summary>
		/// Both speeds are overwritten in Start with values from editor prefs.
		/// </summary>
		public float Speed;
		public float TurnSpeed = 3f;

		private float mYaw;
		private float mPitch;
		private Vector3 mDirection;

		private SimulatorInputHandler mInputHandler;

		void Awake()
		{
			mYaw = transform.rotation.eulerAngles.y;
			mPitch = transform.rotation.eulerAngles.x;
			// Euler angles run from 0 to 360; an upward tilt such as 350 is taken as -10 so the
			// clamp keeps it.
			if (mPitch > 180f)
			{
				mPitch -= 360f;
			}
		}

		void Start()
		{
			mInputHandler = new SimulatorInputHandler();
			Speed = PlayModeEditorUtility.Instance.GetEditorPrefsFloat("Vuforia Simulation Movement Speed");
			TurnSpeed = PlayModeEditorUtility.Instance.GetEditorPrefsFloat("Vuforia Simulation Turn Speed");
		}

		void Update()
		{
			// The direction is computed before the rotation changes, so each frame moves along the
			// previous frame's orientation.
			UpdateDirection();

			if (mInputHandler.IsMouseButtonDown())
			{
				UpdateCameraRotation();
			}

			UpdateTransform();
		}

		public void UpdateTransform()
		{
			transform.position = GetNewPosition();
			transform.rotation = GetNewRotation();
		}

		void UpdateDirection()
		{
			mDirection = transform.TransformDirection(mInputHandler.GetInputDirection());
		}

		void UpdateCameraRotation()
		{
			var mouseMovement = mInputHandler.GetMouseMovement();

			mYaw += TurnSpeed * mouseMovement.x;
			mPitch += -1f * TurnSpeed * mouseMovement.y;

			// Clamping pitch to ±89 degrees stops the view from tipping over the vertical.
			mPitch = Mathf.Clamp(mPitch, MAX_PITCH_UP, MAX_PITCH_DOWN);
		}

		Vector3 GetNewPosition()
		{
			// With Speed 1, sprint held and a deltaTime of 0.02, the object moves 0.04 units along
			// mDirection this frame.
			return transform.position + mDirection * (Speed * GetSpeedMultiplier() * Time.deltaTime);
		}

		float GetSpeedMultiplier()
		{
			if (mInputHandler.IsSprinting())
			{
				return RUNNING_SPEED_MULTIPLIER;
			}
			return 1.0f;
		}

		Quaternion GetNewRotation()
		{
			// Yaw about world up, applied after pitch about the local right axis, gives a rotation
			// with no roll.
			return Quaternion.AngleAxis(mYaw, Vector3.up) * Quaternion.AngleAxis(mPitch, Vector3.right);
		}
	}
}
