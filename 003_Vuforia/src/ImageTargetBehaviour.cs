using UnityEngine;
using Vuforia.Internal.Core;
using Vuforia.Internal.Observers;
using Vuforia.Internal.Utility;

namespace Vuforia
{
    /// <summary>
    /// Image target from a database (PREDEFINED), from an image given at run time (INSTANT) or
    /// found by cloud recognition (CLOUD_RECO). Its size comes from the observer.
    /// </summary>
    public class ImageTargetBehaviour : ScalableDataSetTrackableBehaviour
    {
        #region PRIVATE_MEMBERS
        [SerializeField]
        [HideInInspector]
        ImageTargetType mImageTargetType = ImageTargetType.PREDEFINED;

        /// <summary>
        /// Width and height in meters; the width also sizes an INSTANT target set up in the editor.
        /// </summary>
        [SerializeField]
        [HideInInspector]
        Vector2 mSize;

        [SerializeField]
        [HideInInspector]
        TrackingOptimization mTrackingOptimization;

        /// <summary>
        /// Image of an INSTANT target set up in the editor; previews show it.
        /// </summary>
        [SerializeField]
        [HideInInspector]
        internal Texture2D mRuntimeTexture;

        [HideInInspector]
        [SerializeField]
        ImageTargetPreview mPreview;

        ImageTargetObserver mImageTargetObserver;
        #endregion // PRIVATE_MEMBERS



        #region PUBLIC_MEMBERS
        /// <summary>
        /// Where the target comes from.
        /// </summary>
        public ImageTargetType ImageTargetType
        {
            get => mImageTargetType;
            set => mImageTargetType = value;
        }
        #endregion // PUBLIC_MEMBERS



        #region PUBLIC_METHODS
        internal override void AddPreview()
        {
            if (mPreview != null)
            {
                return;
            }

            mPreview = gameObject.AddComponent<ImageTargetPreview>();
            mPreview.Initialize(this);
        }

        /// <summary>
        /// Width and height of the target in meters, from the observer once one is registered.
        /// </summary>
        public Vector2 GetSize()
        {
            return mImageTargetObserver != null ? (Vector2)mImageTargetObserver.Size : mSize;
        }

        protected override void CreateFromSerializedTarget()
        {
            IObserverFactory factory = CoreDependencies.Instance.Engine.ObserverFactory;

            // A database target needs a dataset and an instant target its image. Cloud targets are
            // registered by the CloudRecoBehaviour that found them.
            if (mImageTargetType == ImageTargetType.PREDEFINED
                && DataSetName != string.Empty
                && DataSetName != "--- EMPTY ---")
            {
                var fullDataSetPath = VuforiaRuntimeUtilities.GetStoragePath(mDataSetPath);
                Log.Info("Creating dataset: {0}/{1}", fullDataSetPath, mTrackableName);
                RegisterObserver(factory.CreateImageTargetObserver(fullDataSetPath, mTrackableName, mTrackingOptimization));
            }
            else if (mImageTargetType == ImageTargetType.INSTANT && mRuntimeTexture != null)
            {
                RegisterObserver(factory.CreateImageTargetObserver(mRuntimeTexture, mSize.x, mTrackableName,
                    mTrackingOptimization));
            }
        }

        private protected override void RegisterObserverInternal(IObserver observer)
        {
            // The cast requires an ImageTargetObserver. Its size is kept, so it stays readable after
            // the observer is gone.
            base.RegisterObserverInternal(observer);

            mImageTargetObserver = (ImageTargetObserver)observer;
            mSize = mImageTargetObserver.Size;
        }

        private protected override void UnregisterObserverInternal(IObserver replaceByObserver)
        {
            mImageTargetObserver = null;
            base.UnregisterObserverInternal(replaceByObserver);
        }

        /// <summary>
        /// Scales the target relative to its original size; false without an observer or when the
        /// engine refuses the scale.
        /// </summary>
        protected override bool SetScale(float scale)
        {
            return mImageTargetObserver != null && mImageTargetObserver.SetImageTargetScale(scale);
        }
        #endregion // PUBLIC_METHODS
    }
}
