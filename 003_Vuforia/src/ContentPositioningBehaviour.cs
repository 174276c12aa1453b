/*
 * Places a chosen AnchorStage at an anchor built either in mid-air from a Transform's pose or from
 * a hit-test result. Both public methods pass a creation lambda to CreateAnchor. CreateAnchor
 * checks that a stage is set and anchors are available, names the anchor with a fresh GUID, then
 * either clones the stage or reuses it before raising OnContentPlaced.
 */
using System;
using UnityEngine;
using Vuforia.Internal.Observers;
using Vuforia.Internal.Utility;

namespace Vuforia
{
    public class ContentPositioningBehaviour : SmartTerrainBehaviour
    {
        [Tooltip("The GameObject to be anchored in the real world.")]
        public AnchorBehaviour AnchorStage;

        /// <summary>
        /// Has no effect for a stage that is not in a scene; such a stage is always instantiated.
        /// </summary>
        [Tooltip("Determine whether the AnchorStage is duplicated (instantiated) or reused when placing multiple times.")]
        public bool DuplicateStage = true;

        [Tooltip("Event that is called once content has been anchored in the real world.")]
        public ContentPlacedEvent OnContentPlaced;

        [HideInInspector]
        [SerializeField]
        bool mDisplayAdvanced;


        const string ERROR_NO_STAGE = "There is no content to place at the anchor. Set the \"Anchor Stage\" field to the content you wish to place.";

        /// <summary>
        /// Anchors the content ContentPositioningBehaviour.AnchorStage in the real world
        /// at the given pose.
        /// Generates a ContentPlacedEvent with the anchor.
        /// </summary>
        public void PositionContentAtMidAirAnchor(Transform pose)
        {
            CreateAnchor((name, anchorProvider) =>
                anchorProvider.CreateMidAirAnchor(name, pose.position, pose.rotation)
            );
        }

        /// <summary>
        /// Places the content ContentPositioningBehaviour.AnchorStage in the real
        /// world at the given point, given by a logical point resulting from
        /// PerformHitTestInitializer.HitTest.
        /// Generates a ContentPlacedEvent with the anchor.
        /// </summary>
        public void PositionContentAtPlaneAnchor(HitTestResult hitTestResult)
        {
            CreateAnchor((name, anchorProvider) =>
                anchorProvider.CreateHitTestAnchor(name, hitTestResult)
            );
        }

        /// <summary>
        /// Returns without placing anything or raising the event if the stage is unset, anchors are
        /// unavailable, or the provider returns null.
        /// </summary>
        void CreateAnchor(Func<string, IAnchorProvider, AnchorInstance> anchorCreateFunc)
        {
            if (AnchorStage == null)
            {
                Log.Error(ERROR_NO_STAGE);
                return;
            }

            DevicePoseBehaviour devicePoseBehaviour;
            IAnchorProvider anchorProvider;
            if (!CheckAnchorsAvailable(out devicePoseBehaviour, out anchorProvider, false))
            {
                return;
            }

            // A fresh GUID gives every placement its own anchor name.
            var name = "Anchor_" + Guid.NewGuid();
            var anchorInstance = anchorCreateFunc(name, anchorProvider);

            if (anchorInstance == null)
            {
                return;
            }

            AnchorBehaviour anchor;

            // An object outside any scene has an empty scene name and can only be used through a
            // clone; a scene object is cloned only when DuplicateStage is set.
            if (string.IsNullOrEmpty(AnchorStage.gameObject.scene.name) || DuplicateStage)
            {
                anchor = Instantiate(AnchorStage.gameObject).GetComponent<AnchorBehaviour>();
                // Instantiate appends "(Clone)" to the name, so the stage's own name is restored
                // on the copy.
                anchor.gameObject.name = AnchorStage.name;
            }
            else
            {
                anchor = AnchorStage;
            }

            anchor.RegisterObserver(anchorInstance);
            // Only position is scaled by VirtualSceneScaleFactor; rotation is copied as is. With a
            // factor of 2, an anchor at (0, 0, 1) puts the content at (0, 0, 2).
            anchor.transform.position = anchorInstance.Position * VuforiaConfiguration.Instance.Vuforia.VirtualSceneScaleFactor;
            anchor.transform.rotation = anchorInstance.Rotation;

            if (OnContentPlaced != null)
            {
                OnContentPlaced.Invoke(anchor.gameObject);
            }
        }
    }
}
