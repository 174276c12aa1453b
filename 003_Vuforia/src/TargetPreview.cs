using UnityEngine;

namespace Vuforia
{
    [ExecuteInEditMode]
    internal abstract class TargetPreview : VuforiaMonoBehaviour
    {
        [HideInInspector, SerializeField] protected ObserverBehaviour mObserverBehaviour;
        [SerializeField, HideInInspector] protected GameObject mHiddenRoot;
        [HideInInspector, SerializeField] protected string mTargetName;
        [HideInInspector, SerializeField] protected string mDatasetName;
        protected bool mEmptyDatasetSelected = false;
        protected string mPreviewName;
        protected float mVirtualScale = 1;
        protected bool mIsSimulatorMode;
        protected Transform mParent;
        protected HideFlags mRootFlag;
        protected HideFlags mSelectableFlag;
        protected const string OCCLUSION_OBJECT = " Occlusion Object";
        protected const string TARGET_REPRESENTATION = " Target Representation";

        /// <summary>
        /// <<<CL exclude method
        /// Use AWAKE to set internal and initial parameters
        /// </summary>
        protected virtual void Awake ()
        {
            // Each subscription made here is removed in OnDestroy; without that, a destroyed
            // preview would still receive scale changes.
            VuforiaConfiguration.GenericVuforiaConfiguration.VirtualSceneScaleFactorUpdated += OnVirtualSceneScaleUpdated;
            InitializeFlags();
            mVirtualScale = VuforiaConfiguration.Load().Vuforia.VirtualSceneScaleFactor;
            mObserverBehaviour = GetComponent<ObserverBehaviour>();
            // The stored names are the baseline that ShouldDestroyPreview compares against to
            // detect a changed target or dataset.
            ExtractTargetAndDatasetName(out mTargetName, out mDatasetName);
            if (mObserverBehaviour != null) mParent = mObserverBehaviour.transform;
            if (mHiddenRoot != null)
                UpdatePreview();
        }

        /// <summary>
        /// <<<CL exclude method
        /// </summary>
        /// <param name="behaviour"></param>
        /// <param name="parent"></param>
        internal virtual void SetupForSimulator(ObserverBehaviour behaviour, Transform parent)
        {
            mIsSimulatorMode = true;
        }

        /// <summary>
        /// <<<CL exclude method
        /// This method should manage editor preview object. the implementation should not support non-editor scene
        /// </summary>
        internal virtual void UpdatePreview()
        {
            // A legacy preview takes precedence, and no new preview is built while it is present.
            if (IsUsingLegacyPreview())
                return;

            // After DestroyImmediate, Unity's null comparison treats mHiddenRoot as null, so the
            // next branch builds a new preview.
            if (mHiddenRoot != null && ShouldDestroyPreview())
            {
                DestroyPreview();
            }

            if (mHiddenRoot == null)
            {
                // The stored names are refreshed before creating, so later ShouldDestroyPreview
                // calls compare against the names this preview was built for.
                ExtractTargetAndDatasetName(out mTargetName, out mDatasetName);

                if (mEmptyDatasetSelected)
                    return;

                CreatePreview();
                // New previews take the visibility stored on the observer, so a rebuild keeps the
                // state chosen through SetVisibility.
                SetActive(mObserverBehaviour.PreviewVisible);
            }
            else
            {
                UpdatePreviewProperties();
            }
        }

        /// <summary>
	    /// Build the preview object in given name
	    /// </summary>
        protected virtual void CreatePreview()
        {
            // For example, a preview name "Foo" gives a root named "FooRoot".
            mHiddenRoot = new GameObject(mPreviewName + "Root");
            mHiddenRoot.transform.SetParent(mParent);
            mHiddenRoot.transform.localPosition = Vector3.zero;
            mHiddenRoot.transform.localRotation = Quaternion.identity;
            mHiddenRoot.hideFlags = mRootFlag;
            // The root carries the virtual scale, and children added through
            // ApplyTransformAndHideFlag inherit it.
            mHiddenRoot.transform.localScale = new Vector3(mVirtualScale, mVirtualScale, mVirtualScale);
        }

        /// <summary>
        /// destroy the preview object.
        /// </summary>
        protected virtual void DestroyPreview()
        {
            if (mHiddenRoot != null)
            {
                // DestroyImmediate is used because this component also runs in edit mode, where
                // Destroy cannot be used.
                DestroyImmediate(mHiddenRoot);
            }
        }

        /// <summary>
        /// Update preview's properties e.g. a plane preview types may need to be updated
        /// because of observer properties change
        /// </summary>
        protected virtual void UpdatePreviewProperties()
        {
            return;
        }
        /// <summary>
        /// check if the preview object should be destroyed and re-created. e.g. observer behaviour's name is changed. The preview object needs to be updated
        /// </summary>
        /// <returns>true if the preview object should be destroyed</returns>
        protected virtual bool ShouldDestroyPreview()
        {
            string targetName, datasetName;
            ExtractTargetAndDatasetName(out targetName, out datasetName);
            if (mTargetName != targetName || mDatasetName != datasetName)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// update the virtual scale of the preview
        /// </summary>
        /// <param name="virtualScale"></param>
        internal virtual void UpdateVirtualScale(float virtualScale)
        {
            // The scale is stored even without a root, so a later CreatePreview uses it.
            mVirtualScale = virtualScale;
            if (mHiddenRoot != null)
                mHiddenRoot.transform.localScale = new Vector3(virtualScale,virtualScale,virtualScale);
        }

        internal virtual void DestroyThis()
        {
            // The preview goes first, then the component; OnDestroy then drops the scale
            // subscription.
            DestroyPreview();
            DestroyImmediate(this);
        }

        /// <summary>
        /// retrieve target and dataset name out of observer behaviour
        /// </summary>
        /// <param name="targetName"></param>
        /// <param name="datasetName"></param>
        private void ExtractTargetAndDatasetName(out string targetName, out string datasetName)
        {
            var dataSetTrackable = mObserverBehaviour as DataSetTrackableBehaviour;
            // Observers that are not dataset trackables get empty names, so a name change never
            // triggers a rebuild for them.
            if (dataSetTrackable == null)
            {
                targetName = string.Empty;
                datasetName = string.Empty;
                return;
            }
            targetName = dataSetTrackable.TargetName;
            datasetName = dataSetTrackable.DataSetPath;

            // The sentinel is checked on the stored fields; when they are passed as the out
            // arguments, they already hold the new values.
            if (mDatasetName == "--- EMPTY ---" || mTargetName == "--- EMPTY ---")
            {
                mEmptyDatasetSelected = true;
                return;
            }

            mEmptyDatasetSelected = false;
        }

        /// <summary>
        /// Children sit at the parent's origin with unit scale, so the root's virtual scale alone
        /// sizes them.
        /// </summary>
        protected void ApplyTransformAndHideFlag(GameObject adjustableObject, Transform parent = null)
        {
            if(parent!=null)
                adjustableObject.transform.SetParent(parent);
            adjustableObject.transform.localPosition = Vector3.zero;
            adjustableObject.transform.localScale = Vector3.one;
            adjustableObject.transform.localRotation = Quaternion.identity;
            // These objects are only marked DontSave, so unlike the root they stay visible in the
            // hierarchy.
            adjustableObject.hideFlags = mSelectableFlag;
        }
        protected virtual void SetActive(bool isActive)
        {
            if (mHiddenRoot != null)
                mHiddenRoot.SetActive(isActive);
        }
        protected void SetupPropagationToTargetRoot(GameObject model)
        {
            model.AddComponent<SelectionPropagation>();
            model.hideFlags = mSelectableFlag;
        }

        /// <summary>
        /// <<<CL exclude method
        /// This is no-op on this base class. Actual implementation will be supporting
        /// ImageTarget/ModelTarget/CylinderTarget/ObjectTarget/AreaTarget/SimulatedTarget
        /// </summary>
        internal virtual void CreateOcclusionObject()
        {
        }

        /// <summary>
        /// <<<CL exclude method
        /// This is no-op on this base class. Actual implementation will be imageTarget/modelTarget/CylinderTarget/ObjectTarget
        /// </summary>
        internal virtual void CreateTargetRepresentation()
        {
        }

        /// <summary>
        /// Handle virtual scale updated
        /// </summary>
        /// <param name="previousScale"></param>
        /// <param name="newScale"></param>
        internal void OnVirtualSceneScaleUpdated(float previousScale, float newScale)
        {
            // This forwards to the virtual method, so subclasses can rescale their own objects
            // too.
            UpdateVirtualScale(newScale);
        }

        /// <summary>
        /// Unsubscribe from virtual scale updating
        /// </summary>
        void OnDestroy()
        {
            VuforiaConfiguration.GenericVuforiaConfiguration.VirtualSceneScaleFactorUpdated -= OnVirtualSceneScaleUpdated;
        }

        /// <summary>
        /// Initialize visibility flags to use for hiding objects in the Unity scene
        /// </summary>
        void InitializeFlags()
        {
            // The root is hidden from the hierarchy and inspector and is never saved with the
            // scene.
            mRootFlag = HideFlags.HideInHierarchy;
            mRootFlag |= HideFlags.HideInInspector;
            mRootFlag |= HideFlags.DontSave;
            mSelectableFlag = HideFlags.DontSave;
        }

        /// <summary>
        /// Check to see if the old <Target>Mesh <Target>Occlusion objects exists
        /// Displaying these is used to support old <Target>Mesh files which do not hold the occlusion model
        /// </summary>
        /// <returns>True if the old objects <Target>Mesh and <Target>Occlusion are present</returns>
        internal virtual bool CheckForLegacyPreview()
        {
            return false;
        }

        /// <summary>
        /// Here in case a class needs some final state changes when legacy <target>Mesh are found
        /// </summary>
        internal virtual void ClearLegacyState()
        {

        }

        /// <summary>
        /// Check to see if the object has legacy <Target>Mesh
        /// </summary>
        /// <returns></returns>
        private bool IsUsingLegacyPreview()
        {
            // When names have changed, legacy state is cleared and false is returned, so
            // UpdatePreview goes on to rebuild.
            if (ShouldDestroyPreview())
            {
                CheckForLegacyPreview();
                ClearLegacyState();
                return false;
            }

            if (CheckForLegacyPreview())
            {
                // Legacy objects are present, so only properties are refreshed and no new preview
                // is made.
                UpdatePreviewProperties();
                return true;
            }

            return false;
        }

        /// <summary>
        /// This does not include the visibility of legacy previews
        /// </summary>
        /// <returns></returns>
        internal bool IsVisible()
        {
            return mObserverBehaviour != null && mObserverBehaviour.PreviewVisible;
        }

        /// <summary>
        /// Called when visibility is toggled through VuforiaEditor tools
        /// This does not impact and is not affected by legacy objects, these objects should be destroyed
        /// if they are found in an ImageTarget object
        /// </summary>
        /// <param name="visibility"></param>
        internal void SetVisibility(bool visibility)
        {
            if (mObserverBehaviour != null)
                mObserverBehaviour.PreviewVisible = visibility;

            SetActive(visibility);
        }
    }
}
