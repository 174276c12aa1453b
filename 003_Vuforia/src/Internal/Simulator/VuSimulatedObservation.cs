/*
 * Wraps an observation with a simulated pose and status while keeping its observer id, type and
 * type-specific data. Create picks a subclass from the observation type. Each subclass casts the
 * source to its matching interface, copies target, template or state info from it, and converts
 * the shared StatusInfo into its own status type. The base class holds the fields common to all of
 * them.
 */
using System;
using Vuforia.Utility.ExtensionMethods;

namespace Vuforia.Internal.Simulator
{
	/// <summary>
	/// A simulated observation.
	/// </summary>
	///
	/// @ingroup ADVANCED
	///
	internal class VuSimulatedObservation : IVuObservationWithPose
	{
		public int ObserverId { get; }

		public VuObservationType ObservationType { get; }

		public VuPoseInfo PoseInfo { get; }


		/// <summary>
		/// ObserverId and ObservationType come from the source, so consumers can still match the
		/// result to its observer; only the pose is new.
		/// </summary>
		protected VuSimulatedObservation(IVuObservation observation, VuPoseInfo poseInfo)
		{
			ObserverId = observation.ObserverId;
			ObservationType = observation.ObservationType;
			PoseInfo = poseInfo;
		}

		/// <summary>
		/// The provider calls this with an engine or synthetic observation as the template, after
		/// pose and status have been computed from the paired scene object.
		/// </summary>
		public static VuSimulatedObservation Create(IVuObservation observation,
			VuPoseInfo poseInfo, StatusInfo statusInfo)
		{
			// Nine observation types are handled, and any other value throws with the type in the
			// message.
			switch (observation.ObservationType)
			{
				case VuObservationType.ANCHOR:
					// The type field alone chooses the subclass, whose constructor casts the
					// source to the matching interface. A source whose type field disagrees with
					// the interface it implements therefore throws InvalidCastException.
					return new VuAnchorSimulatedObservation(observation, poseInfo, statusInfo);
				case VuObservationType.AREA_TARGET:
					return new VuAreaTargetSimulatedObservation(observation, poseInfo, statusInfo);
				case VuObservationType.CLOUD_IMAGE_TARGET:
					return new VuCloudImageTargetSimulatedObservation(observation, poseInfo, statusInfo);
				case VuObservationType.CYLINDER_TARGET:
					return new VuCylinderTargetSimulatedObservation(observation, poseInfo, statusInfo);
				case VuObservationType.DEVICE_POSE:
					return new VuDevicePoseSimulatedObservation(observation, poseInfo, statusInfo);
				case VuObservationType.IMAGE_TARGET:
					return new VuImageTargetSimulatedObservation(observation, poseInfo, statusInfo);
				case VuObservationType.MODEL_TARGET:
					return new VuModelTargetSimulatedObservation(observation, poseInfo, statusInfo);
				case VuObservationType.MULTI_TARGET:
					return new VuMultiTargetSimulatedObservation(observation, poseInfo, statusInfo);
				case VuObservationType.VUMARK:
					return new VuMarkSimulatedObservation(observation, poseInfo, statusInfo);
				default:
					throw new Exception("Invalid observation type: " + observation.ObservationType);
			}
		}

		/// <summary>
		/// The finalizer and Dispose both route into Dispose(bool). Dispose suppresses
		/// finalization, so a disposed object's finalizer does not run.
		/// </summary>
		~VuSimulatedObservation()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		void Dispose(bool disposing)
		{

		}
	}

	internal class VuAnchorSimulatedObservation : VuSimulatedObservation, IVuAnchorObservation
	{
		public VuAnchorObservationStatusInfo StatusInfo { get; }

		public int AnchorId { get; }

		public VuAnchorSimulatedObservation(IVuObservation observation, VuPoseInfo poseInfo,
			StatusInfo statusInfo) : base(observation, poseInfo)
		{
			StatusInfo = statusInfo.ToVuAnchorObservationStatusInfo();
			// Only the anchor id is taken from the source, and the status comes from the simulated
			// status.
			AnchorId = ((IVuAnchorObservation)observation).AnchorId;
		}
	}

	internal class VuAreaTargetSimulatedObservation : VuSimulatedObservation, IVuAreaTargetObservation
	{
		public VuAreaTargetObservationStatusInfo StatusInfo { get; }

		public VuAreaTargetObservationTargetInfo TargetInfo { get; }

		public VuAreaTargetSimulatedObservation(IVuObservation observation, VuPoseInfo poseInfo,
			StatusInfo statusInfo) : base(observation, poseInfo)
		{
			// The target info is copied unchanged from the source, and only the status is
			// replaced.
			TargetInfo = ((IVuAreaTargetObservation)observation).TargetInfo;
			StatusInfo = statusInfo.ToVuAreaTargetObservationStatusInfo();
		}
	}

	internal class VuCloudImageTargetSimulatedObservation : VuSimulatedObservation,
		IVuCloudImageTargetObservation
	{
		public VuCloudImageTargetObservationTargetInfo TargetInfo { get; }

		public VuCloudImageTargetSimulatedObservation(IVuObservation observation, VuPoseInfo poseInfo,
			StatusInfo statusInfo) : base(observation, poseInfo)
		{
			// This type exposes no status, so only the target info is copied.
			TargetInfo = ((IVuCloudImageTargetObservation)observation).TargetInfo;
		}
	}

	internal class VuCylinderTargetSimulatedObservation : VuSimulatedObservation,
		IVuCylinderTargetObservation
	{
		public VuCylinderTargetObservationStatusInfo StatusInfo { get; }

		public VuCylinderTargetObservationTargetInfo TargetInfo { get; }

		public VuCylinderTargetSimulatedObservation(IVuObservation observation, VuPoseInfo poseInfo,
			StatusInfo statusInfo) : base(observation, poseInfo)
		{
			TargetInfo = ((IVuCylinderTargetObservation)observation).TargetInfo;
			StatusInfo = statusInfo.ToVuCylinderTargetObservationStatusInfo();
		}
	}

	internal class VuDevicePoseSimulatedObservation : VuSimulatedObservation,
		IVuDevicePoseObservation
	{
		public VuDevicePoseObservationStatusInfo StatusInfo { get; }

		public VuDevicePoseSimulatedObservation(IVuObservation observation, VuPoseInfo poseInfo,
			StatusInfo statusInfo) : base(observation, poseInfo)
		{
			// Device pose observations carry no target info, only the converted status.
			StatusInfo = statusInfo.ToVuDevicePoseObservationStatusInfo();
		}
	}

	internal class VuImageTargetSimulatedObservation : VuSimulatedObservation, IVuImageTargetObservation
	{
		public VuImageTargetObservationStatusInfo StatusInfo { get; }

		public VuImageTargetObservationTargetInfo TargetInfo { get; }

		public VuImageTargetSimulatedObservation(IVuObservation observation, VuPoseInfo poseInfo,
			StatusInfo statusInfo) : base(observation, poseInfo)
		{
			TargetInfo = ((IVuImageTargetObservation)observation).TargetInfo;
			StatusInfo = statusInfo.ToVuImageTargetObservationStatusInfo();
		}
	}

	internal class VuModelTargetSimulatedObservation : VuSimulatedObservation, IVuModelTargetObservation
	{
		public VuModelTargetObservationStatusInfo StatusInfo { get; }

		public VuModelTargetObservationTargetInfo TargetInfo { get; }

		public VuModelTargetObservationStateInfo StateInfo { get; }

		public VuModelTargetSimulatedObservation(IVuObservation observation, VuPoseInfo poseInfo,
			StatusInfo statusInfo) : base(observation, poseInfo)
		{
			var modelTargetObservation = (IVuModelTargetObservation) observation;
			TargetInfo = modelTargetObservation.TargetInfo;
			StatusInfo = statusInfo.ToVuModelTargetObservationStatusInfo();
			// Model targets also keep the source's state info unchanged.
			StateInfo = modelTargetObservation.StateInfo;
		}
	}

	internal class VuMultiTargetSimulatedObservation : VuSimulatedObservation, IVuMultiTargetObservation
	{
		public VuMultiTargetObservationStatusInfo StatusInfo { get; }

		public VuMultiTargetObservationTargetInfo TargetInfo { get; }

		public VuMultiTargetSimulatedObservation(IVuObservation observation, VuPoseInfo poseInfo,
			StatusInfo statusInfo) : base(observation, poseInfo)
		{
			TargetInfo = ((IVuMultiTargetObservation)observation).TargetInfo;
			StatusInfo = statusInfo.ToVuMultiTargetObservationStatusInfo();
		}
	}

	internal class VuMarkSimulatedObservation : VuSimulatedObservation, IVuMarkObservation
	{
		public VuVuMarkObservationStatusInfo StatusInfo { get; }

		public VuVuMarkObservationTemplateInfo TemplateInfo { get; }

		public VuVuMarkObservationInstanceInfo InstanceInfo { get; }

		public IVuImage InstanceImage { get; }

		public int RuntimeId { get; }

		public VuMarkSimulatedObservation(IVuObservation observation, VuPoseInfo poseInfo,
			StatusInfo statusInfo) : base(observation, poseInfo)
		{
			var vuMarkObservation = (IVuMarkObservation) observation;
			TemplateInfo = vuMarkObservation.TemplateInfo;
			InstanceInfo = vuMarkObservation.InstanceInfo;
			// The instance image reference is shared with the source, not copied.
			InstanceImage = vuMarkObservation.InstanceImage;
			RuntimeId = vuMarkObservation.RuntimeId;
			StatusInfo = statusInfo.ToVuMarkObservationStatusInfo();
		}
	}
}
