using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// Preview of an Area Target: the model of the area, loaded from the dataset's models as for
    /// Model Targets. In simulator play mode it stands in for the physical space.
    /// </summary>
    internal class AreaTargetPreview : TargetPreview
    {
        [SerializeField] [HideInInspector] DataSetTrackableBehaviour mCastedBehaviour;
        [SerializeField] [HideInInspector] GameObject mAreaTargetPreview;

        protected override void Awake()
        {
            base.Awake();

            mPreviewName = "AreaTargetPreview";
        }

        internal override void SetupForSimulator(ObserverBehaviour behaviour, Transform parent)
        {
            base.SetupForSimulator(behaviour, parent);

            mObserverBehaviour = behaviour;
            mCastedBehaviour = (DataSetTrackableBehaviour)behaviour;
            mParent = parent;

            UpdatePreview();
        }

        /// <summary>
        /// Without a loadable model the preview root stays empty and a warning is logged.
        /// </summary>
        protected override void CreatePreview()
        {
            base.CreatePreview();

            var modelPath = VuforiaRuntimeUtilities.GetModelPath(mCastedBehaviour.DataSetName.Trim(),
                mCastedBehaviour.TargetName.Trim(), false);
            var model = PreviewResourceLoader.LoadResourceAtPath<GameObject>("Assets/" + modelPath);
            if (model == null)
            {
                Debug.LogWarning("Couldn't create a preview for the target [" + mCastedBehaviour.TargetName +
                                 "] in dataset [" + mCastedBehaviour.DataSetName + "].");
                return;
            }

            mAreaTargetPreview = Instantiate(model, mHiddenRoot.transform);
            ApplyTransformAndHideFlag(mAreaTargetPreview);
            SetupPropagationToTargetRoot(mAreaTargetPreview);
        }
    }
}
