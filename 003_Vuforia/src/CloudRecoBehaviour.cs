using System;
using System.Collections.Generic;
using UnityEngine;
using Vuforia.Internal.Core;
using Vuforia.Internal.Observers;
using Vuforia.Internal.Utility;
using Vuforia.Utility.ExtensionMethods;

namespace Vuforia
{
    /// <summary>
    /// Recognizes image targets with the cloud recognition service while the component is enabled.
    /// Every recognized target is reported as a search result that can be turned into a tracked
    /// image target.
    /// </summary>
    public class CloudRecoBehaviour : VuforiaMonoBehaviour
    {
        #region NESTED
        public enum InitError
        {
            NONE,
            INTERNAL,
            AUTOACTIVATION_FAILED,
            FEATURE_NOT_SUPPORTED,
            SERVICE_MISSING_AUTHENTICATION,
            NO_NETWORK_CONNECTION,
            SERVICE_NOT_AVAILABLE
        }

        public enum QueryError
        {
            NONE,
            AUTHORIZATION_FAILED,
            PROJECT_SUSPENDED,
            NO_NETWORK_CONNECTION,
            SERVICE_NOT_AVAILABLE,
            BAD_FRAME_QUALITY,
            UPDATE_SDK,
            TIMESTAMP_OUT_OF_RANGE,
            REQUEST_TIMEOUT
        }

        /// <summary>
        /// A target found by the service.
        /// </summary>
        public struct CloudRecoSearchResult
        {
            public string MetaData;
            public string TargetName;
            public string UniqueTargetId;
            public int TrackingRating;
        }
        #endregion // NESTED



        #region PRIVATE_MEMBERS
        [SerializeField]
        [HideInInspector]
        string mAccessKey = "";

        [SerializeField]
        [HideInInspector]
        string mSecretKey = "";

        CloudImageTargetObserver mCloudObserver;

        /// <summary>
        /// Set once InitializeReco was called, so the start of the engine does not initialize a
        /// second time.
        /// </summary>
        bool mInitializeRecoCalled;
        #endregion // PRIVATE_MEMBERS



        #region PUBLIC_MEMBERS
        /// <summary>
        /// Credentials used when the engine starts with a behaviour set up in the editor.
        /// </summary>
        public string AccessKey
        {
            get => mAccessKey;
            set => mAccessKey = value;
        }

        public string SecretKey
        {
            get => mSecretKey;
            set => mSecretKey = value;
        }

        /// <summary>
        /// Raised when the recognition could not be initialized.
        /// </summary>
        public event Action<InitError> OnInitError;

        /// <summary>
        /// Raised when a query to the service failed.
        /// </summary>
        public event Action<QueryError> OnUpdateError;

        /// <summary>
        /// Raised for every target the service recognized.
        /// </summary>
        public event Action<CloudRecoSearchResult> OnNewSearchResult;
        #endregion // PUBLIC_MEMBERS



        #region MONOBEHAVIOUR_METHODS
        void Start()
        {
            // Start runs after a caller that added the component had the chance to call
            // InitializeReco itself. Unsubscribed in OnDestroy.
            CoreDependencies.Instance.Engine.OnVuforiaStarted += OnVuforiaStarted;
        }

        void OnEnable()
        {
            mCloudObserver?.Activate();
        }

        void OnDisable()
        {
            mCloudObserver?.Deactivate();
        }

        void OnDestroy()
        {
            CoreDependencies.Instance.Engine.OnVuforiaStarted -= OnVuforiaStarted;
            if (mCloudObserver != null)
            {
                mCloudObserver.RecoObservations -= OnRecoObservations;
                mCloudObserver.QueryError -= OnQueryError;
                mCloudObserver.Dispose();
                mCloudObserver = null;
            }
        }
        #endregion // MONOBEHAVIOUR_METHODS



        #region PUBLIC_METHODS
        /// <summary>
        /// Creates the recognition observer with the given credentials; it recognizes while the
        /// component is enabled. A failure is logged and raised through OnInitError.
        /// </summary>
        public void InitializeReco(string accessKey, string secretKey)
        {
            mInitializeRecoCalled = true;
            if (mCloudObserver != null)
            {
                Log.Warning("Cloud recognition is already initialized.");
                return;
            }

            IObserverFactory factory = CoreDependencies.Instance.Engine.ObserverFactory;
            mCloudObserver = factory.CreateCloudImageTargetObserver(accessKey, secretKey, out var initError);
            if (mCloudObserver == null)
            {
                Log.Error("Failed to initialize cloud recognition: " + initError);
                OnInitError?.InvokeWithExceptionHandling(initError);
                return;
            }

            mCloudObserver.RecoObservations += OnRecoObservations;
            mCloudObserver.QueryError += OnQueryError;
            if (enabled && !mCloudObserver.Activate())
            {
                Log.Error("Failed to start cloud recognition.");
            }
        }

        /// <summary>
        /// Tracks a recognized target: an ImageTargetBehaviour of type CLOUD_RECO is added to the
        /// given GameObject and registered. Destroying it ends the tracking.
        /// </summary>
        public ImageTargetBehaviour TrackSearchResult(CloudRecoSearchResult searchResult, GameObject targetObject)
        {
            // Throws if the recognition is not initialized or the result is not recognized.
            var observer = mCloudObserver.TrackImageTarget(searchResult.UniqueTargetId);
            var imageTarget = targetObject.AddComponent<ImageTargetBehaviour>();
            imageTarget.ImageTargetType = ImageTargetType.CLOUD_RECO;
            imageTarget.RegisterObserver(observer);
            return imageTarget;
        }
        #endregion // PUBLIC_METHODS



        #region PRIVATE_METHODS
        void OnVuforiaStarted()
        {
            if (!mInitializeRecoCalled)
            {
                InitializeReco(mAccessKey, mSecretKey);
            }
        }

        void OnRecoObservations(List<CloudRecoSearchResult> searchResults)
        {
            foreach (var searchResult in searchResults)
            {
                OnNewSearchResult?.InvokeWithExceptionHandling(searchResult);
            }
        }

        void OnQueryError(QueryError queryError)
        {
            OnUpdateError?.InvokeWithExceptionHandling(queryError);
        }
        #endregion // PRIVATE_METHODS
    }
}
