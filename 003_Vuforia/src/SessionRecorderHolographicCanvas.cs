using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// The UI of the SessionRecorderBehaviour on holographic devices, which have no screen to
    /// overlay: the same UI as the overlay canvas, placed in the world in front of the user.
    /// </summary>
    internal class SessionRecorderHolographicCanvas : SessionRecorderOverlayCanvas
    {
        /// <summary>
        /// Meters in front of the camera.
        /// </summary>
        public float Distance = 1.5f;

        public void SetupHolographicCanvas(SessionRecorderBehaviour behaviour)
        {
            SetupOverlayCanvas(behaviour);

            var cameraTransform = VuforiaBehaviour.Instance != null ? VuforiaBehaviour.Instance.transform : null;
            if (behaviour == null || cameraTransform == null)
            {
                return;
            }

            // Faces the user, turned about the vertical axis only.
            var forward = cameraTransform.forward;
            forward.y = 0f;
            forward = forward.magnitude > 0f ? forward.normalized : Vector3.forward;
            transform.position = cameraTransform.position + forward * Distance;
            transform.rotation = Quaternion.LookRotation(forward);
        }
    }
}
