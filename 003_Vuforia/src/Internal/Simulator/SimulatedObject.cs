/*
 * Decides each frame whether a simulated target is tracked from the AR camera's point of view.
 * UpdateTrackingStatus runs the visibility tests in IsTargetDetected: distance, facing angle,
 * on-screen position and an unblocked ray. It records in mWasDetected whether the target was seen,
 * so a target lost while device pose tracking is active is reported as extended tracked instead of
 * not observed. Destroy removes the wrapped scene object.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Vuforia.Internal.Simulator
{
	internal class SimulatedObject : ISimulatedObject
	{
		protected readonly GameObject mSimulatedObject;

		readonly SimulatedVisibility mVisibility;

		/// <summary>
		/// Set on each detection and cleared only when device pose tracking is inactive. Once seen,
		/// a target stays EXTENDED_TRACKED through any number of missed frames while the device
		/// observer remains active.
		/// </summary>
		bool mWasDetected;

		internal SimulatedObject(GameObject simObj, SimulatedVisibility visibility)
		{
			mVisibility = visibility;
			mSimulatedObject = simObj;
		}

		public Transform GetSimulatedObjectTransform()
		{
			if (mSimulatedObject == null)
			{
				return null;
			}
			return mSimulatedObject.transform;
		}

		public virtual TargetStatus UpdateTrackingStatus(Camera arCamera, float viewDistance, bool isDevicePoseObserverActive)
		{
			if (IsTargetDetected(arCamera, viewDistance))
			{
				mWasDetected = true;
				return new TargetStatus(Status.TRACKED, StatusInfo.NORMAL);
			}

			if (!isDevicePoseObserverActive)
			{
				mWasDetected = false;
				return TargetStatus.NotObserved;
			}

			// we are not detecting the target but we did previously
			if (mWasDetected)
			{
				return new TargetStatus(Status.EXTENDED_TRACKED, StatusInfo.NORMAL);
			}

			return TargetStatus.NotObserved;
		}

		public void Destroy()
		{
			if (mSimulatedObject != null)
			{
				UnityEngine.Object.Destroy(mSimulatedObject);
			}
		}

		bool IsTargetDetected(Camera arCamera, float viewDistance)
		{
			// ALWAYS_VISIBLE skips all camera and geometry checks, so it reports TRACKED even when
			// there is no camera.
			if (mVisibility == SimulatedVisibility.ALWAYS_VISIBLE)
			{
				return true;
			}

			if (arCamera == null)
			{
				return false;
			}

			Vector3 cameraPosition = arCamera.transform.position;

			// The && chain stops at the first failed test, so the raycast runs only for targets
			// that are already in range, facing the camera and on screen.
			return IsInRange(cameraPosition, viewDistance)
			       && IsInViewAngle(cameraPosition)
			       && IsInViewPort(arCamera)
			       && IsInLineOfSight(cameraPosition, viewDistance);
		}

		bool IsInRange(Vector3 cameraPosition, float viewDistance)
		{
			return (mSimulatedObject.transform.position - cameraPosition).magnitude <= viewDistance;
		}

		bool IsInViewAngle(Vector3 cameraPosition)
		{
			// Vector3.Angle gives 0 to 180 degrees between the object's up axis and the
			// camera-to-object vector. With the FRONT_ONLY limit of 105, a camera straight above
			// the face (angle 180) passes and one level with the surface (angle 90) fails. The
			// -180 limit used by the other modes lets every angle pass.
			return Vector3.Angle(mSimulatedObject.transform.up,
					mSimulatedObject.transform.position - cameraPosition) >
				GetMaximumVisibilityAngle();
		}

		bool IsInViewPort(Camera arCamera)
		{
			Vector3 pos = arCamera.WorldToScreenPoint(mSimulatedObject.transform.position);

			// The screen point must lie strictly inside the screen rectangle, and a negative z
			// means the point is behind the camera.
			return pos.x > 0f && pos.x < Screen.width && pos.y > 0f && pos.y < Screen.height && pos.z >= 0f;
		}

		bool IsInLineOfSight(Vector3 cameraPosition, float detectionDistance)
		{
			int layerMask = 1 << LayerMask.NameToLayer("PhysicalWorld");
			Vector3 direction = mSimulatedObject.transform.position - cameraPosition;

			RaycastHit[] hit = new RaycastHit[3];
			// Only colliders on the PhysicalWorld layer within the detection distance can block
			// the view, and at most three hits are recorded.
			bool detected = Physics.RaycastNonAlloc(cameraPosition, direction, hit, detectionDistance, layerMask) > 0;
			if (!detected)
				return true;

			// RaycastNonAlloc does not sort its hits, and unused slots keep a null collider. The
			// hits are therefore filtered and sorted to find the nearest one, and the target
			// counts as visible only if that nearest collider belongs to it.
			return hit.Where(raycastHit => raycastHit.collider != null)
				.OrderBy(raycastHit => raycastHit.distance).First().collider.gameObject == mSimulatedObject;
		}

		float GetMaximumVisibilityAngle()
		{
			switch (mVisibility)
			{
				case SimulatedVisibility.FRONT_ONLY:
					return 105f;
				case SimulatedVisibility.ALWAYS_VISIBLE:
				case SimulatedVisibility.FULLY_OMNIDIRECTIONAL:
					return -180f;
				default:
					// Any visibility value other than the three listed throws.
					throw new ArgumentOutOfRangeException();
			}
		}
	}
}
