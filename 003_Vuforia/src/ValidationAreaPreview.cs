/*
 * Editor and simulator preview for a validation area, built from the register's outline marker
 * prefab. Initialize and SetupForSimulator store the behaviour and refresh the preview.
 * CreatePreview places a prefab copy under the hidden root, and CreateTargetRepresentation places
 * one under this object, both scaled to sDefaultAreaSize. A register without the prefab yields
 * only warnings.
 */
using UnityEngine;
using Vuforia.Internal.Utility.ExtensionMethods;

namespace Vuforia
{
    [ExecuteInEditMode]
    internal class ValidationAreaPreview : TargetPreview
    {
        /// <summary>
        /// Typed reference to the behaviour, used for the target and dataset names in object names
        /// and warnings.
        /// </summary>
        [SerializeField, HideInInspector] private ValidationAreaBehaviour mCastedBehaviour = null;
        [SerializeField, HideInInspector] private GameObject mValidationAreaPreview = null;

        /// <summary>
        /// Fixed size of 0.03 by 0.01 by 0.03, applied to every instantiated marker regardless of
        /// the area's own AreaSize.
        /// </summary>
        private static readonly Vector3 sDefaultAreaSize = new Vector3(0.03f, 0.01f, 0.03f);

        protected override void Awake()
        {
            base.Awake();
            mPreviewName = "ValidationAreaPreview";
        }

        internal void Initialize(ValidationAreaBehaviour behaviour)
        {
            mCastedBehaviour = behaviour;
            UpdatePreview();
        }

        internal override void SetupForSimulator(ObserverBehaviour behaviour, Transform parent)
        {
            base.SetupForSimulator(behaviour, parent);

            mObserverBehaviour = behaviour;
            // The cast throws if the behaviour is not a ValidationAreaBehaviour.
            mCastedBehaviour = (ValidationAreaBehaviour)behaviour;
            mParent = parent;
            UpdatePreview();
        }

        internal override void CreateTargetRepresentation()
        {
            // When the register has no outline prefab, the method logs a warning and creates no
            // representation.
            GameObject prefab = VuforiaConfiguration.Instance.RuntimeResources.Register.ValidationAreaOutlineMarkerPrefab;
            if (prefab == null)
            {
                Debug.LogWarning("Couldn't create a target representation for the target [" + mCastedBehaviour.TargetName + "] in dataset [" + mCastedBehaviour.DataSetName + "].");
                return;
            }

            GameObject targetRepresentation = Instantiate(prefab, gameObject.transform);
            // Named from the target name plus the TARGET_REPRESENTATION suffix, and reset to the
            // parent's origin and rotation.
            targetRepresentation.name = mCastedBehaviour.TargetName + TARGET_REPRESENTATION;
            targetRepresentation.transform.localPosition = Vector3.zero;
            targetRepresentation.transform.localRotation = Quaternion.identity;
            targetRepresentation.transform.localScale = sDefaultAreaSize;
        }

        protected override void CreatePreview()
        {
            base.CreatePreview();

            GameObject prefab = VuforiaConfiguration.Instance.RuntimeResources.Register.ValidationAreaOutlineMarkerPrefab;
            if (prefab == null)
            {
                Debug.LogWarning("Couldn't create a preview for the target [" + mCastedBehaviour.TargetName + "] in dataset [" + mCastedBehaviour.DataSetName + "].");
                return;
            }

            mValidationAreaPreview = Instantiate(prefab, mHiddenRoot.transform);
            ApplyTransformAndHideFlag(mValidationAreaPreview, mHiddenRoot.transform);
            SetupPropagationToTargetRoot(mValidationAreaPreview);

            // Passing true includes inactive children, so every mesh renderer's GameObject gets
            // the same propagation setup as the root.
            mValidationAreaPreview.GetComponentsInChildren<MeshRenderer>(true)
                .ForEach(meshRenderer => SetupPropagationToTargetRoot(meshRenderer.gameObject));

            // Scale is set last, so it replaces any scale the preceding helper calls applied.
            mValidationAreaPreview.transform.localScale = sDefaultAreaSize;
        }
    }
}
