/*
 * Turns each frame's engine observations into simulated ones driven by scene objects. Observers
 * are paired with simulated objects through Register and Unregister, keyed by observer id, and
 * VuMark instances are folded into their VuMark observer. AcquireObservations merges the engine
 * state's observations with one synthetic observation per registered VuMark observer and drops
 * those without a pose. It replaces each remaining pose and status with values computed from the
 * paired object's transform and visibility. ReleaseObservations must follow each acquire, because
 * the merged list is kept between the two calls.
 */
using System.Collections.Generic;
using Vuforia.Internal.Core;
using Vuforia.Internal.NativeBridge;
using Vuforia.Internal.Observations;
using Vuforia.Internal.Observers;
using Vuforia.Utility.ExtensionMethods;
using UnityEngine;

namespace Vuforia.Internal.Simulator
{
	internal class SimulatedObservationProvider : IObservationProvider
	{
		/// <summary>
		/// Detection distance, read once from editor prefs at construction and passed as the view
		/// distance to every visibility check.
		/// </summary>
		private readonly float mRange;

		private readonly Dictionary<int, ISimulatedObject> mSimulatedObjects =
			new Dictionary<int, ISimulatedObject>();
		private readonly List<VuMarkObserver> mSimulatedVuMarks = new List<VuMarkObserver>();
		private readonly List<IVuObservation> mObservations = new List<IVuObservation>();

		public SimulatedObservationProvider()
		{
			mRange = PlayModeEditorUtility.Instance.GetEditorPrefsFloat("Vuforia Detection Distance");
		}

		public void RegisterSimulatedObject(IObserver observer, ISimulatedObject simulatedObject)
		{
			var vuMarkInstance = observer as VuMarkInstance;
			if (vuMarkInstance != null)
			{
				// A VuMark instance is registered under its VuMark observer's id, so all instances
				// of one template share a single simulated object.
				observer = vuMarkInstance.VuMarkObserver;
			}

			var vuMarkObserver = observer as VuMarkObserver;
			if (vuMarkObserver != null && !mSimulatedVuMarks.Contains(vuMarkObserver))
			{
				mSimulatedVuMarks.Add(vuMarkObserver);
			}

			// A second registration for the same id is ignored, and the first simulated object
			// stays in place.
			if (!mSimulatedObjects.ContainsKey(observer.Id))
			{
				mSimulatedObjects.Add(observer.Id, simulatedObject);
			}
		}

		public void UnregisterSimulatedObject(IObserver observer)
		{
			var vuMarkInstance = observer as VuMarkInstance;
			if (vuMarkInstance != null)
			{
				observer = vuMarkInstance.VuMarkObserver;
			}

			var vuMarkObserver = observer as VuMarkObserver;
			if (vuMarkObserver != null)
			{
				mSimulatedVuMarks.Remove(vuMarkObserver);
			}
			mSimulatedObjects.Remove(observer.Id);
		}

		public IEnumerable<IVuObservation> AcquireObservations(IVuState state, ICameraController cameraController)
		{
			// mObservations is cleared only in ReleaseObservations, so skipping that call makes
			// the next acquire add the same entries again.
			mObservations.AddRange(state.Observations);
			mObservations.AddRange(GetNativeVuMarkObservations());

			var observations = new List<IVuObservation>();
			foreach (var observation in mObservations)
			{
				var observationWithPose = observation as IVuObservationWithPose;
				if (observationWithPose != null)
				{
					ISimulatedObject simulatedObject;
					// With no simulated object registered, simulatedObject stays null and
					// GetSimulatedObservation passes the observation through unchanged.
					mSimulatedObjects.TryGetValue(observation.ObserverId, out simulatedObject);

					observationWithPose = GetSimulatedObservation(simulatedObject, observationWithPose, cameraController.ARCamera);

					observations.Add(observationWithPose);
				}
			}

			return observations;
		}

		public void ReleaseObservations(IEnumerable<IVuObservation> observations)
		{
			mObservations.Clear();
		}

		IVuObservationWithPose GetSimulatedObservation(ISimulatedObject simulatedObject,
			IVuObservationWithPose template,
			Camera camera)
		{
			Transform transform = simulatedObject?.GetSimulatedObjectTransform();
			if (transform == null)
			{
				return template;
			}

			// Unity positions are divided by the virtual scene scale factor: with a factor of 2, a
			// position of (4, 0, 0) becomes (2, 0, 0). Rotation and scale come from the
			// transform's local values.
			var pose = new Vuforia.Internal.Core.Pose(transform.position / VuforiaConfiguration.Instance.Vuforia.VirtualSceneScaleFactor,
                transform.localRotation, transform.localScale);

            // Whether the device observer is activated decides if a target that is no longer seen
            // can fall back to extended tracking.
            TargetStatus status =
				simulatedObject.UpdateTrackingStatus(camera, mRange,
					CoreDependencies.Instance.Engine.DeviceObserver.Activated);

			var poseInfo = new VuPoseInfo
			{
				poseStatus = status.Status.ToVuStatus(),
				pose = NativeToUnityConversionUtil.ConvertUnityObserverPoseToNativePoseMatrix(
					pose, template.ObservationType)
			};

			return VuSimulatedObservation.Create(template, poseInfo, status.StatusInfo);
		}

		IList<IVuObservationWithPose> GetNativeVuMarkObservations()
		{
			var observations = new List<IVuObservationWithPose>();

			foreach (var vuMarkObserver in mSimulatedVuMarks)
			{
				// Each registered VuMark observer yields exactly one observation per frame,
				// however many of its instances exist in the scene.
				observations.Add(CreateVuMarkObservation((IVuMarkObserver) vuMarkObserver.VuObserver));
			}

			return observations;
		}

		IVuObservationWithPose CreateVuMarkObservation(IVuMarkObserver observer)
		{
			var templateInfo = new VuVuMarkObservationTemplateInfo
			{
				bbox = observer.BoundingBox,
				name = observer.TemplateName,
				origin = observer.Origin,
				poseOffset = VuMatrix44F.Identity,
				size = observer.TemplateSize,
				uniqueId = observer.TemplateUniqueID,
				userData = observer.UserData,
			};
			// Every synthetic instance carries numeric value 0 with an empty byte buffer. The
			// observation is built with runtime id 0 and an empty simulated image.
			var instanceInfo = new VuVuMarkObservationInstanceInfo
			{
				dataType =  VuMarkInstanceIdType.NUMERIC,
				buffer = new byte[0],
				numericValue = 0ul
			};
			return new SimulatedNativeVuMarkObservation(observer, VuVuMarkObservationStatusInfo.NORMAL,
				templateInfo, instanceInfo, new VuSimulatedImage(), 0);
		}
	}
}
