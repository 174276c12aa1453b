/*
 * Binds a multi target from a data set to its native observer and forwards size, motion hint and
 * tracking optimization calls to it. When Vuforia starts, CreateFromSerializedTarget builds the
 * observer from the serialized data set path and trackable name. RegisterObserverInternal then
 * caches the observer, copies its name and size back into the serialized fields, and applies the
 * stored tracking optimization. The forwarding methods read mMultiTargetObserver, which is set
 * only at that point.
 */
using System;
using UnityEngine;
using Vuforia.Internal.Core;
using Vuforia.Internal.Observers;
using Vuforia.Internal.Utility;

namespace Vuforia
{
    public class MultiTargetBehaviour : ScalableDataSetTrackableBehaviour
    {
        #region PRIVATE_MEMBERS
        [SerializeField]
        [HideInInspector]
        Vector3 mSize;

        [SerializeField]
        [HideInInspector]
        DataSetTrackableBehaviour.TargetMotionHint mMotionHint = DataSetTrackableBehaviour.TargetMotionHint.ADAPTIVE;

        [SerializeField]
        [HideInInspector]
        bool mTrackingOptimizationNeedsUpgrade = true;

        [SerializeField]
        [HideInInspector]
        TrackingOptimization mTrackingOptimization;

        [HideInInspector]
        [SerializeField]
        MultiTargetPreview mPreview;

        /// <summary>
        /// Typed reference to the registered observer; it stays null until RegisterObserverInternal
        /// runs, so the forwarding methods need a registered observer.
        /// </summary>
        MultiTargetObserver mMultiTargetObserver;
        #endregion // PRIVATE_MEMBERS



        #region PUBLIC_METHODS
        /// <summary>
        /// Adds the preview component only once; later calls return while mPreview is set.
        /// </summary>
        internal override void AddPreview()
        {
            if (mPreview != null)
            {
                return;
            }

            mPreview = gameObject.AddComponent<MultiTargetPreview>();
            mPreview.Initialize(this);
        }

        protected override void CreateFromSerializedTarget()
        {
            IObserverFactory observerBuilder = CoreDependencies.Instance.Engine.ObserverFactory;
            // No observer is created for an empty data set name or for this placeholder name.
            if (DataSetName != string.Empty
                && DataSetName != "--- EMPTY ---")
            {
                CreateObserverFromDataset(observerBuilder);
            }
        }

        void CreateObserverFromDataset(IObserverFactory factory)
        {
            // The stored path is resolved to a full storage path; RegisterObserver then wires up
            // the new observer and calls back into RegisterObserverInternal.
            var fullDataSetPath = VuforiaRuntimeUtilities.GetStoragePath(mDataSetPath);
            Log.Info("Creating dataset: {0}/{1}", fullDataSetPath, mTrackableName);
            RegisterObserver(factory.CreateMultiTargetObserver(fullDataSetPath, mTrackableName, mTrackingOptimization));
        }

        public Vector3 GetSize()
        {
            return mSize;
        }

        /// <summary>
        /// The size is read from the observer at registration; this call only logs an error and
        /// returns false.
        /// </summary>
        public bool SetSize(Vector3 size)
        {
            Log.Error("Setting the size is currently not supported for this target type.");
            return false;
        }

        [Obsolete("TargetMotionHint has been deprecated and will be removed in an upcoming %Vuforia release. Please use TrackingOptimization instead.")]
        public bool SetMotionHint(DataSetTrackableBehaviour.TargetMotionHint hint)
        {
            return mMultiTargetObserver.SetMotionHint(hint);
        }

        [Obsolete("TargetMotionHint has been deprecated and will be removed in an upcoming %Vuforia release. Please use TrackingOptimization instead.")]
        public DataSetTrackableBehaviour.TargetMotionHint GetMotionHint()
        {
            return mMultiTargetObserver.GetMotionHint();
        }

        public bool SetTrackingOptimization(TrackingOptimization optimization)
        {
            return mMultiTargetObserver.SetTrackingOptimization(optimization);
        }

        public TrackingOptimization GetTrackingOptimization()
        {
            return mMultiTargetObserver.GetTrackingOptimization();
        }

        private protected override void RegisterObserverInternal(IObserver observer)
        {
            base.RegisterObserverInternal(observer);

            mMultiTargetObserver = (MultiTargetObserver) observer;
            mTrackableName = mMultiTargetObserver.Name;
            mSize = mMultiTargetObserver.Size;

            // Pushes the serialized optimization into the new observer, so the value set in the
            // editor takes effect at runtime.
            SetTrackingOptimization(mTrackingOptimization);
        }

        /// <summary>
        /// Scaling is refused; the false result reports that it is not supported.
        /// </summary>
        protected override bool SetScale(float scale)
        {
            return false;
        }
        #endregion // PUBLIC_METHODS
    }
}
