using UnityEngine;
using Vuforia.Internal.Core;
using Vuforia.Internal.Observers;
using Vuforia.Internal.Utility;

namespace Vuforia
{
    /// <summary>
    /// VuMark template. Registered with the template's observer it is the template; every detected
    /// instance is then shown by the template or a clone of its GameObject, registered with that
    /// instance, which carries the instance id and image.
    /// </summary>
    public class VuMarkBehaviour : DataSetTrackableBehaviour
    {
        #region PRIVATE_MEMBERS
        [SerializeField]
        [HideInInspector]
        Vector2 mSize;

        /// <summary>
        /// Asset path of the template image that the preview shows.
        /// </summary>
        [SerializeField]
        [HideInInspector]
        string mImagePath;

        [SerializeField]
        [HideInInspector]
        TrackingOptimization mTrackingOptimization;

        [HideInInspector]
        [SerializeField]
        VuMarkPreview mPreview;

        VuMarkObserver mVuMarkObserver;
        VuMarkInstance mVuMarkInstance;

        /// <summary>
        /// Set on the template only: it clones the template for every instance that is detected.
        /// </summary>
        VuMarkInstancesManager mInstancesManager;
        #endregion // PRIVATE_MEMBERS



        #region PUBLIC_MEMBERS
        public string ImagePath => mImagePath;

        /// <summary>
        /// The id of the shown instance; null while no instance is shown.
        /// </summary>
        public VuMarkInstanceId InstanceId => mVuMarkInstance?.InstanceId;

        /// <summary>
        /// The image of the shown instance; null while no instance is shown.
        /// </summary>
        public Image InstanceImage => mVuMarkInstance?.InstanceImage;
        #endregion // PUBLIC_MEMBERS



        #region PUBLIC_METHODS
        internal override void AddPreview()
        {
            if (mPreview != null)
            {
                return;
            }

            mPreview = gameObject.AddComponent<VuMarkPreview>();
            mPreview.Initialize(this);
        }

        /// <summary>
        /// Width and height of the template in meters, from the observer once one is registered.
        /// </summary>
        public Vector2 GetSize()
        {
            return mVuMarkObserver != null ? (Vector2)mVuMarkObserver.Size : mSize;
        }

        internal bool IsInitializedInEditor()
        {
            return mInitializedInEditor;
        }

        internal void SetInitializedInEditor(bool initializedInEditor)
        {
            mInitializedInEditor = initializedInEditor;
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
                RegisterObserver(factory.GetOrCreateVuMarkObserver(fullDataSetPath, mTrackableName, mTrackingOptimization));
            }
        }

        private protected override void RegisterObserverInternal(IObserver observer)
        {
            base.RegisterObserverInternal(observer);

            if (observer is VuMarkInstance instance)
            {
                mVuMarkInstance = instance;
                mVuMarkObserver = instance.VuMarkObserver;
            }
            else
            {
                // The cast requires a VuMarkObserver. The first behaviour registered with it
                // becomes the template that its instances are shown by.
                mVuMarkObserver = (VuMarkObserver)observer;
                if (mInstancesManager == null && !mVuMarkObserver.InstanceManagerAssigned)
                {
                    mInstancesManager = new VuMarkInstancesManager(this, mVuMarkObserver);
                }
            }

            mSize = mVuMarkObserver.Size;
        }

        private protected override void UnregisterObserverInternal(IObserver replaceByObserver)
        {
            mVuMarkInstance = null;
            mVuMarkObserver = null;
            base.UnregisterObserverInternal(replaceByObserver);
        }

        /// <summary>
        /// The template's observer stays active while the template shows one of its instances.
        /// </summary>
        private protected override bool DoDeactivateObserverOnUnregistering(IObserver replaceByObserver)
        {
            return !(replaceByObserver is VuMarkInstance instance && instance.VuMarkObserver == mObserver);
        }

        /// <summary>
        /// Instances belong to the template's observer, so only the observer is disposed with the
        /// behaviour.
        /// </summary>
        private protected override bool DoDestroyObserverWithThis(IObserver observer)
        {
            return observer is VuMarkObserver;
        }

        private protected override void OnDestroyInternal()
        {
            // Stopping the instances hands the template back its observer and destroys the clones.
            if (mInstancesManager != null)
            {
                mInstancesManager.Dispose();
                mInstancesManager = null;
            }
        }
        #endregion // PUBLIC_METHODS
    }
}
