using UnityEngine;
using Vuforia.Internal.Core;
using Vuforia.Internal.Observers;
using Vuforia.Internal.Utility;

namespace Vuforia
{
    /// <summary>
    /// Cylinder or cone target from a database. Its dimensions come from the observer.
    /// </summary>
    public class CylinderTargetBehaviour : DataSetTrackableBehaviour
    {
        #region PRIVATE_MEMBERS
        [SerializeField]
        [HideInInspector]
        float mSideLength;

        [SerializeField]
        [HideInInspector]
        float mTopDiameter;

        [SerializeField]
        [HideInInspector]
        float mBottomDiameter;

        [SerializeField]
        [HideInInspector]
        TrackingOptimization mTrackingOptimization;

        [HideInInspector]
        [SerializeField]
        CylinderTargetPreview mPreview;

        CylinderTargetObserver mCylinderTargetObserver;
        #endregion // PRIVATE_MEMBERS



        #region PUBLIC_MEMBERS
        /// <summary>
        /// Length of the side in meters; the dimensions are read from the observer once one is
        /// registered.
        /// </summary>
        public float SideLength => mCylinderTargetObserver?.GetSideLength() ?? mSideLength;

        public float TopDiameter => mCylinderTargetObserver?.GetTopDiameter() ?? mTopDiameter;

        public float BottomDiameter => mCylinderTargetObserver?.GetBottomDiameter() ?? mBottomDiameter;
        #endregion // PUBLIC_MEMBERS



        #region PUBLIC_METHODS
        internal override void AddPreview()
        {
            if (mPreview != null)
            {
                return;
            }

            mPreview = gameObject.AddComponent<CylinderTargetPreview>();
            mPreview.Initialize(this);
        }

        protected override void CreateFromSerializedTarget()
        {
            IObserverFactory factory = CoreDependencies.Instance.Engine.ObserverFactory;
            // No observer is created when the dataset name is empty or "--- EMPTY ---". The
            // dimensions are the database's.
            if (DataSetName != string.Empty
                && DataSetName != "--- EMPTY ---")
            {
                var fullDataSetPath = VuforiaRuntimeUtilities.GetStoragePath(mDataSetPath);
                Log.Info("Creating dataset: {0}/{1}", fullDataSetPath, mTrackableName);
                RegisterObserver(factory.CreateCylinderTargetObserver(fullDataSetPath, mTrackableName,
                    trackingOptimization: mTrackingOptimization));
            }
        }

        private protected override void RegisterObserverInternal(IObserver observer)
        {
            // The cast requires a CylinderTargetObserver. Its dimensions are kept, so they stay
            // readable after the observer is gone.
            base.RegisterObserverInternal(observer);

            mCylinderTargetObserver = (CylinderTargetObserver)observer;
            mSideLength = mCylinderTargetObserver.GetSideLength();
            mTopDiameter = mCylinderTargetObserver.GetTopDiameter();
            mBottomDiameter = mCylinderTargetObserver.GetBottomDiameter();
        }

        private protected override void UnregisterObserverInternal(IObserver replaceByObserver)
        {
            mCylinderTargetObserver = null;
            base.UnregisterObserverInternal(replaceByObserver);
        }
        #endregion // PUBLIC_METHODS
    }
}
