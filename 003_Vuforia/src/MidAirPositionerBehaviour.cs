/*
 * Shows an indicator a fixed distance in front of the AR camera and reports its transform when a
 * mid-air placement is confirmed. On Vuforia start it fetches the device pose and anchor provider
 * and parents the indicator to the camera. Update keeps the indicator level with the camera's
 * heading and shows it only while device pose is tracked or extended tracked.
 * ConfirmAnchorPosition raises OnAnchorPositionConfirmed under the same tracking rule, passing a
 * Transform as PositionContentAtMidAirAnchor takes.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Vuforia.Internal.Core;

namespace Vuforia
{
    public class MidAirPositionerBehaviour : SmartTerrainBehaviour
    {
        [Tooltip("The distance from the camera the preview Object will be shown.")]
        public float DistanceToCamera = 0.5f;

        [Tooltip("The GameObject to be shown as a preview at the anchor position")]
        public GameObject MidAirIndicator;

        [HideInInspector]
        [SerializeField]
        bool mDisplayAdvanced;

        [Serializable]
        public class AnchorPositionConfirmedEvent : UnityEvent<Transform> { };

        [Tooltip("Triggered when the Mid Air position has been confirmed")]
        public AnchorPositionConfirmedEvent OnAnchorPositionConfirmed;

        DevicePoseBehaviour mDevicePoseBehaviour;
        IAnchorProvider mAnchorProvider;
        Transform mCamera;

        private protected override void OnVuforiaStarted()
        {
            // On failure the indicator is not set up, so this call leaves mCamera unassigned.
            if (!CheckAnchorsAvailable(out mDevicePoseBehaviour, out mAnchorProvider, true))
            {
                return;
            }

            SetupIndicator();
            // Stays hidden until Update sees tracking.
            MidAirIndicator.SetActive(false);
        }

        private protected override void OnVuforiaStopped()
        {
            // With these cleared, Update and ConfirmAnchorPosition return early until the next
            // start.
            mDevicePoseBehaviour = null;
            mAnchorProvider = null;

            if (MidAirIndicator != null)
            {
                MidAirIndicator.SetActive(false);
            }
        }

        void OnDisable()
        {
            if (MidAirIndicator != null)
            {
                MidAirIndicator.SetActive(false);
            }
        }

        void SetupIndicator()
        {
            if (MidAirIndicator == null)
            {
                // With no indicator set, an empty GameObject still gives a transform to report
                // while drawing nothing.
                MidAirIndicator = new GameObject("InvisibleIndicator");
            }
            else if (MidAirIndicator != null
                     && VuforiaRuntimeUtilities.IsPrefab(MidAirIndicator))
            {
                // A prefab asset cannot be parented into the scene, so the field is pointed at a
                // scene instance instead.
                MidAirIndicator = Instantiate(MidAirIndicator);
            }

            var arCamera = CoreDependencies.Instance.Engine.CameraController.ARCamera;

            if (arCamera == null)
            {
                // Without an AR camera, mCamera stays unset and Update does nothing.
                return;
            }

            mCamera = arCamera.transform;
            MidAirIndicator.transform.parent = mCamera;
            MidAirIndicator.transform.localPosition = new Vector3(0,
                                                                  0,
                                                                  DistanceToCamera * VuforiaConfiguration.Instance.Vuforia.VirtualSceneScaleFactor);
            MidAirIndicator.transform.localRotation = Quaternion.identity;
        }

        void Update()
        {
            if (!isActiveAndEnabled || mAnchorProvider == null || mDevicePoseBehaviour == null || MidAirIndicator == null || mCamera == null)
            {
                return;
            }

            // Indicator always points forwards
            MidAirIndicator.transform.rotation =
                Quaternion.LookRotation(new Vector3(mCamera.forward.x, 0f, mCamera.forward.z));

            // Visible when Device Pose is not in limited tracking.
            var visible = mDevicePoseBehaviour.TargetStatus.Status == Status.TRACKED ||
                          mDevicePoseBehaviour.TargetStatus.Status == Status.EXTENDED_TRACKED;
            MidAirIndicator.SetActive(visible);
        }

        public void ConfirmAnchorPosition(Vector2 screenPosition)
        {
            if (!isActiveAndEnabled || mAnchorProvider == null || mDevicePoseBehaviour == null)
            {
                return;
            }

            // Confirmation is refused during limited tracking, the same rule that hides the
            // indicator.
            if (mDevicePoseBehaviour.TargetStatus.Status != Status.TRACKED &&
                mDevicePoseBehaviour.TargetStatus.Status != Status.EXTENDED_TRACKED)
            {
                return;
            }

            if (OnAnchorPositionConfirmed != null)
            {
                // Passes the indicator's own transform, which stays parented to the camera, so a
                // listener that keeps it sees it keep moving.
                OnAnchorPositionConfirmed.Invoke(MidAirIndicator.transform);
            }
        }
    }
}
