using System;
using System.Linq;
using UnityEngine;
using Vuforia.Internal.Core;
using Vuforia.Internal.Observers;
using Vuforia.Internal.Utility;

namespace Vuforia
{
    /// <summary>
    /// Model target from a database. While the target is not found, a guide view shows the user
    /// from where to look at the object; the runtime mesh of the model is made on first use.
    /// </summary>
    public class ModelTargetBehaviour : DataSetTrackableBehaviour
    {
        #region NESTED
        /// <summary>
        /// How the guide view is shown: not at all, as an image or as a 3D outline.
        /// </summary>
        public enum GuideViewDisplayMode
        {
            Off,
            GuideView2D,
            GuideView3D
        }

        public enum ModelTargetTrackingMode
        {
            DEFAULT,
            CAR,
            SCAN
        }
        #endregion // NESTED



        #region PRIVATE_MEMBERS
        [SerializeField]
        [HideInInspector]
        GuideViewDisplayMode mGuideViewDisplayMode = GuideViewDisplayMode.GuideView2D;

        /// <summary>
        /// Current size of the target, and the size it had when first registered.
        /// </summary>
        [SerializeField]
        [HideInInspector]
        Vector3 mSize;

        [SerializeField]
        [HideInInspector]
        Vector3 mOriginalSize;

        [SerializeField]
        [HideInInspector]
        TrackingOptimization mTrackingOptimization;

        [HideInInspector]
        [SerializeField]
        ModelTargetPreview mPreview;

        /// <summary>
        /// Image and material of the 2D guide view, model and material of the 3D guide view. A
        /// null material falls back to the configured shaders.
        /// </summary>
        [SerializeField, HideInInspector] internal Texture2D m2DGuideViewImage;
        [SerializeField, HideInInspector] internal Material m2DGuideViewMaterial;
        [SerializeField, HideInInspector] internal GameObject m3DGuideViewModel;
        [SerializeField, HideInInspector] internal Material m3DGuideViewMaterial;

        ModelTargetObserver mModelTargetObserver;
        IRuntimeMeshBehaviour mRuntimeMeshBehaviour;
        GuideViewRenderingBehaviour mGuideViewRenderer;
        #endregion // PRIVATE_MEMBERS



        #region PUBLIC_MEMBERS
        public GuideViewDisplayMode GuideViewMode => mGuideViewDisplayMode;

        /// <summary>
        /// The mesh of the model, streamed by a mesh observer that is created on first access.
        /// Null while no observer is registered.
        /// </summary>
        internal IRuntimeMeshBehaviour RuntimeMeshBehaviour
        {
            get
            {
                if (mRuntimeMeshBehaviour == null && mModelTargetObserver != null)
                {
                    mRuntimeMeshBehaviour = RuntimeMeshBehaviourFactory.CreateRuntimeMeshBehaviour(this);
                }

                return mRuntimeMeshBehaviour;
            }
        }

        /// <summary>
        /// Blocks of the runtime mesh; subscribing creates the mesh observer and needs a registered
        /// observer.
        /// </summary>
        internal event Action<MeshObservationBlock> OnMeshBlockAdded
        {
            add => RuntimeMeshBehaviour.OnMeshBlockAdded += value;
            remove
            {
                if (mRuntimeMeshBehaviour != null)
                {
                    mRuntimeMeshBehaviour.OnMeshBlockAdded -= value;
                }
            }
        }

        internal event Action<MeshObservationBlock> OnMeshBlockUpdated
        {
            add => RuntimeMeshBehaviour.OnMeshBlockUpdated += value;
            remove
            {
                if (mRuntimeMeshBehaviour != null)
                {
                    mRuntimeMeshBehaviour.OnMeshBlockUpdated -= value;
                }
            }
        }

        internal event Action<MeshObservationBlock> OnMeshBlockRemoved
        {
            add => RuntimeMeshBehaviour.OnMeshBlockRemoved += value;
            remove
            {
                if (mRuntimeMeshBehaviour != null)
                {
                    mRuntimeMeshBehaviour.OnMeshBlockRemoved -= value;
                }
            }
        }
        #endregion // PUBLIC_MEMBERS



        #region PUBLIC_METHODS
        internal override void AddPreview()
        {
            if (mPreview != null)
            {
                return;
            }

            mPreview = gameObject.AddComponent<ModelTargetPreview>();
            mPreview.Initialize(this);
        }

        public Vector3 GetSize()
        {
            return mModelTargetObserver != null ? mModelTargetObserver.GetSize() : mSize;
        }

        /// <summary>
        /// Ratio of the current size to the size of the first registration, 1 before that.
        /// </summary>
        public float OriginalScaleFactor()
        {
            return mOriginalSize.x > 0 ? GetSize().x / mOriginalSize.x : 1f;
        }

        /// <summary>
        /// Index of the active guide view, or -1 if the engine names none of the target's guide
        /// views. Needs a registered observer.
        /// </summary>
        public int GetActiveGuideViewIndex()
        {
            var activeName = mModelTargetObserver.GetActiveGuideViewName();
            var count = mModelTargetObserver.GetNumGuideViews();
            for (var i = 0; i < count; i++)
            {
                if (mModelTargetObserver.GetGuideViewNameForIndex(i) == activeName)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Needs a registered observer; throws for an index outside the guide views.
        /// </summary>
        public GuideView GetGuideView(int index)
        {
            return mModelTargetObserver.GetGuideViews().ElementAt(index);
        }

        protected override void CreateFromSerializedTarget()
        {
            IObserverFactory factory = CoreDependencies.Instance.Engine.ObserverFactory;
            // No observer is created when the dataset name is empty or "--- EMPTY ---".
            if (DataSetName != string.Empty
                && DataSetName != "--- EMPTY ---")
            {
                var fullDataSetPath = VuforiaRuntimeUtilities.GetStoragePath(mDataSetPath);
                Log.Info("Creating dataset: {0}/{1}", fullDataSetPath, mTrackableName);
                RegisterObserver(factory.CreateModelTargetObserver(fullDataSetPath, mTrackableName, mTrackingOptimization));
            }
        }

        private protected override void RegisterObserverInternal(IObserver observer)
        {
            // The cast requires a ModelTargetObserver. Its size is kept, so it stays readable after
            // the observer is gone.
            base.RegisterObserverInternal(observer);

            mModelTargetObserver = (ModelTargetObserver)observer;
            mSize = mModelTargetObserver.GetSize();
            if (mOriginalSize == Vector3.zero)
            {
                mOriginalSize = mSize;
            }

            // The guide view is shown only for targets that have one the engine marks active.
            if (mGuideViewDisplayMode != GuideViewDisplayMode.Off && GetActiveGuideViewIndex() >= 0)
            {
                mGuideViewRenderer = new GameObject("GuideView_" + mTrackableName).AddComponent<GuideViewRenderingBehaviour>();
                mGuideViewRenderer.transform.SetParent(transform, false);
                mGuideViewRenderer.Initialize(this);
            }
        }

        private protected override void UnregisterObserverInternal(IObserver replaceByObserver)
        {
            // The guide view and the runtime mesh belong to the observer that goes away.
            if (mGuideViewRenderer != null)
            {
                mGuideViewRenderer.DeleteTargetGuideView();
                Destroy(mGuideViewRenderer.gameObject);
                mGuideViewRenderer = null;
            }

            if (mRuntimeMeshBehaviour != null)
            {
                Destroy((MonoBehaviour)mRuntimeMeshBehaviour);
                mRuntimeMeshBehaviour = null;
            }

            mModelTargetObserver = null;
            base.UnregisterObserverInternal(replaceByObserver);
        }
        #endregion // PUBLIC_METHODS
    }
}
