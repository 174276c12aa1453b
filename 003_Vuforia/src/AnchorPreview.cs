using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// Shows the reference object of an anchor stage in the editor: the ground plane reference for
    /// plane stages, the mid-air reference otherwise.
    /// </summary>
    [ExecuteInEditMode]
    internal class AnchorPreview : TargetPreview
    {
        [SerializeField, HideInInspector] AnchorBehaviour mCastedBehaviour;
        [SerializeField, HideInInspector] GameObject mReference;

        /// <summary>
        /// Stage type the reference was built for; a change makes ShouldDestroyPreview request a
        /// rebuild.
        /// </summary>
        StageType mStageType;

        protected override void Awake()
        {
            base.Awake();
            mPreviewName = "AnchorPreview";
        }

        internal void Initialize(AnchorBehaviour behaviour)
        {
            mCastedBehaviour = behaviour;
            UpdatePreview();
        }

        protected override void CreatePreview()
        {
            base.CreatePreview();

            mStageType = mCastedBehaviour.mSelectedStageType;
            var register = VuforiaConfiguration.Instance.RuntimeResources.Register;
            var prefab = mStageType == StageType.PLANE
                ? register.GroundPlaneReferencePrefab
                : register.MidAirReferencePrefab;
            if (prefab == null)
            {
                Debug.LogWarning("Couldn't create a preview for the anchor [" + mCastedBehaviour.name + "].");
                return;
            }

            mReference = Instantiate(prefab, mHiddenRoot.transform);
            ApplyTransformAndHideFlag(mReference, mHiddenRoot.transform);
            SetupPropagationToTargetRoot(mReference);
        }

        protected override bool ShouldDestroyPreview()
        {
            return base.ShouldDestroyPreview() || mStageType != mCastedBehaviour.mSelectedStageType;
        }
    }
}
