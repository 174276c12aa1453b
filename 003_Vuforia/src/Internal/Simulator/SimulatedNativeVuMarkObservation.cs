/*
 * Holds a VuMark observation built only from managed values for the simulator, with no native data
 * behind it. The provider creates one for each registered VuMark observer every frame. It then
 * serves as the template whose observer id, type, template, instance and image data are copied
 * into a VuMarkSimulatedObservation with a recomputed pose.
 */
namespace Vuforia.Internal.Simulator
{
	internal class SimulatedNativeVuMarkObservation : IVuMarkObservation, IVuObservationWithPose, IVuObservation
	{
		public int ObserverId { get; }

		public VuObservationType ObservationType { get; }

		public VuPoseInfo PoseInfo { get; }


		public VuVuMarkObservationStatusInfo StatusInfo { get; }

		public VuVuMarkObservationTemplateInfo TemplateInfo { get; }

		public VuVuMarkObservationInstanceInfo InstanceInfo { get; }

		public IVuImage InstanceImage { get; }

		public int RuntimeId { get; }

		/// <summary>
		/// The parameterless constructor leaves every property at its type's default.
		/// </summary>
		public SimulatedNativeVuMarkObservation() { }

		public SimulatedNativeVuMarkObservation(IVuObserver observer,
			VuVuMarkObservationStatusInfo statusInfo,
			VuVuMarkObservationTemplateInfo templateInfo,
			VuVuMarkObservationInstanceInfo instanceInfo,
			IVuImage instanceImage,
			int runtimeId)
		{
			ObserverId = observer.Id;
			ObservationType = VuObservationType.VUMARK;
			// This identity, tracked pose is passed on as it stands only when no simulated object
			// is registered for the observer; otherwise the provider replaces it with a pose
			// computed from the scene.
			PoseInfo = new VuPoseInfo
			{
				// observer are always centered the world origin in the simulator mode
				pose = VuMatrix44F.Identity,
				poseStatus = VuObservationPoseStatus.TRACKED
			};
			StatusInfo = statusInfo;
			TemplateInfo = templateInfo;
			InstanceInfo = instanceInfo;
			InstanceImage = instanceImage;
			RuntimeId = runtimeId;
		}

		public void Dispose()
		{

		}
	}
}
