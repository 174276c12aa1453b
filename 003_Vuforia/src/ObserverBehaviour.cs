/*
 * Base component that ties a scene object to a native observer, mirrors the observer's status and
 * pose onto the GameObject, and raises events for status changes and destruction. RegisterObserver
 * subscribes to the observer's destroyed, status and pose callbacks, activates the observer to
 * match the component's enabled state, and informs the Vuforia world. UnregisterObserver undoes
 * these steps and resets the status to NotObserved. Enabling and disabling the component toggles
 * activation, OnVuforiaStarted builds an observer from serialized data when needed, and OnDestroy
 * unregisters and, by default, disposes the observer. Subclasses hook in through the private
 * protected virtual methods.
 */
using System;
using Vuforia.Internal.Utility;
using UnityEngine;
using Vuforia.Internal.Core;
using Vuforia.Internal.Observers;
using Vuforia.Utility.ExtensionMethods;
using Pose = Vuforia.Internal.Core.Pose;

namespace Vuforia
{
    [SelectionBase]
    public abstract class ObserverBehaviour : VuforiaMonoBehaviour
    {
        #region PRIVATE_MEMBERS
        [HideInInspector]
        [SerializeField]
        internal bool RuntimeOcclusion;

        [SerializeField]
        [HideInInspector]
        protected bool mInitializedInEditor;

        [SerializeField]
        [HideInInspector]
        internal bool PreviewVisible = true;

        [HideInInspector]
        [SerializeField]
        protected string mTrackableName = "";

        /// <summary>
        /// Accessor for the underlying observer implementing the logic of this behaviour.
        /// </summary>
        internal IObserver Observer => mObserver;

        /// <summary>
        /// Returns the name of the target.
        /// </summary>
        public string TargetName => mTrackableName;

        /// <summary>
        /// Null before registration and after unregistration; the methods here check for null
        /// before using it.
        /// </summary>
        private protected IObserver mObserver;

        /// <summary>
        /// Returns the ID of the underlying observer or null if there is none.
        /// </summary>
        public int? ID => mObserver?.Id;

        /// <summary>
        /// Returns the TargetStatus that contains the status information of the current update.
        /// </summary>
        public TargetStatus TargetStatus { get; private set; } = TargetStatus.NotObserved;

        /// <summary>
        /// Event that is raised when the target status changed.
        /// The parameters are the observer behaviour and the new target status.
        /// </summary>
        public event Action<ObserverBehaviour, TargetStatus> OnTargetStatusChanged;

        /// <summary>
        /// Event that is raised when the behaviour was destroyed.
        /// The parameter in the event is the observer behaviour being destroyed.
        /// </summary>
        public event Action<ObserverBehaviour> OnBehaviourDestroyed;
        #endregion // PUBLIC_MEMBERS



        #region MONOBEHAVIOUR_METHODS
        /// <summary>
        /// Subscribes to engine start so that targets set up in the editor can build their observer
        /// then; OnDestroy removes the handler.
        /// </summary>
        protected virtual void Awake()
        {
            TargetStatus = TargetStatus.NotObserved;
            CoreDependencies.Instance.Engine.OnVuforiaStarted += OnVuforiaStarted;
        }

        /// <summary>
        /// Activation follows the enabled state; a null observer is ignored, and a failed
        /// activation throws.
        /// </summary>
        protected virtual void OnEnable()
        {
            SetObserverActivated(mObserver, true);
        }

        protected virtual void OnDisable()
        {
            SetObserverActivated(mObserver, false);
        }

        /// <summary>
        /// The observer reference is saved before UnregisterObserver clears it. Listeners hear of
        /// the destruction only after the status has been reset, and disposal comes last, after
        /// they have run.
        /// </summary>
        protected void OnDestroy()
        {
            CoreDependencies.Instance.Engine.OnVuforiaStarted -= OnVuforiaStarted;

            OnDestroyInternal();

            var observerToDispose = mObserver;
            UnregisterObserver();

            // notify behaviours that are attached to the TrackableBehaviour that this is about to be destroyed
            OnBehaviourDestroyed?.InvokeWithExceptionHandling(this);

            // self-cleanup of observer when attached behaviour is destroyed
            if (observerToDispose != null && DoDestroyObserverWithThis(observerToDispose))
            {
                observerToDispose.Dispose();
            }
        }

        private protected virtual void OnDestroyInternal() { }
        #endregion // MONOBEHAVIOUR_METHODS



        #region PUBLIC_METHODS
        /// <summary>
        /// Does nothing when there is no observer or it is already in the requested state, so
        /// repeated enable or disable calls never reach the observer. A failed activation throws
        /// with the target name; the deactivation result is not checked.
        /// </summary>
        private void SetObserverActivated(IObserver observer, bool activated)
        {
            if (observer == null || observer.Activated == activated)
            {
                return;
            }

            if (activated)
            {
                if (!observer.Activate())
                {
                    throw new Exception($"Failed to activate observer for behaviour '{mTrackableName}'");
                }
            }
            else
            {
                observer.Deactivate();
            }
        }

        /// <summary>
        /// When replacing an observer, the new one is passed to UnregisterObserver so subclasses
        /// can decide whether to deactivate the old one. The new observer's subscriptions and name
        /// are then taken. It is activated only if this component is enabled, and this happens
        /// before the subclass hook runs and the world is told.
        /// </summary>
        internal void RegisterObserver(IObserver observer)
        {
            if (mObserver != null)
            {
                UnregisterObserver(observer);
            }

            mObserver = observer;

            mObserver.OnObserverDestroyed += OnObserverDestroyed;

            if (mObserver.TryGetComponent(out ITargetStatusComponent targetStatusComponent))
            {
                targetStatusComponent.OnTargetStatusUpdated += OnTargetStatusUpdatedInternal;
            }

            if (mObserver.TryGetComponent(out PosePublisherComponent posePublisher))
            {
                posePublisher.OnPoseUpdated += OnPoseUpdated;
            }

            if (mObserver is IObserverWithName observerWithName)
            {
                mTrackableName = observerWithName.Name;
            }

            SetObserverActivated(mObserver, enabled);

            RegisterObserverInternal(observer);

            var vuforiaBehaviour = VuforiaBehaviour.Instance;
            if (vuforiaBehaviour != null)
            {
                vuforiaBehaviour.World.ObserverBehaviourCreated(observer, this);
            }

            if (observer.TryGetComponent(out IOffsetComponent offsetComponent))
            {
                // The lambda reads the transform on each call, so later moves of this object are
                // picked up.
                offsetComponent.Init(() => new Pose(transform));
            }
        }

        private protected virtual void RegisterObserverInternal(IObserver observer) { }

        internal void UnregisterObserver()
        {
            UnregisterObserver(null);
        }

        /// <summary>
        /// The steps run in order: optional deactivation, a status reset that raises
        /// OnTargetStatusChanged once if the status was not already NotObserved, subclass cleanup,
        /// world notification, and clearing the field. The observer is not disposed here.
        /// </summary>
        private void UnregisterObserver(IObserver replaceByObserver)
        {
            if (mObserver == null)
            {
                return;
            }

            if (DoDeactivateObserverOnUnregistering(replaceByObserver))
            {
                SetObserverActivated(mObserver, false);
            }

            if (!TargetStatus.Equals(TargetStatus.NotObserved))
            {
                SetTargetStatus(TargetStatus.NotObserved);
            }

            UnregisterObserverInternal(replaceByObserver);

            var vuforiaBehaviour = VuforiaBehaviour.Instance;
            if (vuforiaBehaviour != null)
            {
                vuforiaBehaviour.World.ObserverBehaviourDestroyed(mObserver, this);
            }

            mObserver = null;
        }

        /// <summary>
        /// The base version removes the three subscriptions made in RegisterObserver and clears the
        /// name; an override that skips it leaves those handlers attached to the old observer.
        /// </summary>
        private protected virtual void UnregisterObserverInternal(IObserver replaceByObserver)
        {
            mObserver.OnObserverDestroyed -= OnObserverDestroyed;

            if (mObserver.TryGetComponent(out ITargetStatusComponent targetStatusComponent))
            {
                targetStatusComponent.OnTargetStatusUpdated -= OnTargetStatusUpdatedInternal;
            }

            if (mObserver.TryGetComponent(out PosePublisherComponent posePublisher))
            {
                posePublisher.OnPoseUpdated -= OnPoseUpdated;
            }

            mTrackableName = "";
        }

        /// <summary>
        /// The default hooks deactivate the observer on unregister, destroy this component when the
        /// observer is destroyed, and dispose the observer when this component is destroyed;
        /// subclasses can override each one.
        /// </summary>
        private protected virtual bool DoDeactivateObserverOnUnregistering(IObserver replaceByObserver)
        {
            return true;
        }

        private protected virtual bool DoDestroyThisWithObserver(IObserver observer)
        {
            return true;
        }

        private protected virtual bool DoDestroyObserverWithThis(IObserver observer)
        {
            return true;
        }
        #endregion // PUBLIC_METHODS



        #region PRIVATE_METHODS

        /// <summary>
        /// Updates equal to the current status are ignored, so OnTargetStatusChanged fires only on
        /// a real change.
        /// </summary>
        private void OnTargetStatusUpdatedInternal(IObserverComponent component, IVuObservation observation, TargetStatus targetStatus)
        {
            if (targetStatus.Equals(TargetStatus))
            {
                return;
            }

            SetTargetStatus(targetStatus);
        }

        private protected virtual void SetTargetStatus(TargetStatus targetStatus)
        {
            TargetStatus = targetStatus;
            OnTargetStatusChanged?.InvokeWithExceptionHandling(this, targetStatus);
        }

        private void OnPoseUpdated(IObserverComponent component, IVuObservationWithPose observationWithPose, Pose pose)
        {
            // Position is multiplied by the virtual scene scale factor while rotation is used as
            // is; for example, a pose at (0, 0, 0.5) with factor 2 places the object at (0, 0, 1).
            transform.position = pose.Position * VuforiaConfiguration.Instance.Vuforia.VirtualSceneScaleFactor;
            transform.rotation = pose.Rotation;
        }

        /// <summary>
        /// The observer is built only for targets set up in the editor and only if none is
        /// registered yet, so a later start event does not create a second one.
        /// </summary>
        protected virtual void OnVuforiaStarted()
        {
            if (mInitializedInEditor && mObserver == null)
            {
                CreateFromSerializedTarget();
            }
        }

        /// <summary>
        /// Unregisters without disposing, then destroys this component unless a subclass opts out.
        /// Unity's overloaded comparison in this != null skips a component that is already
        /// destroyed.
        /// </summary>
        private void OnObserverDestroyed(IObserver observer)
        {
            // locally unregister observer without disposing it
            UnregisterObserver();

            if (DoDestroyThisWithObserver(observer) && this != null)
            {
                Destroy(this);
            }
        }

        internal virtual void AddPreview() { }

        protected abstract void CreateFromSerializedTarget();
        #endregion // PRIVATE_METHODS
    }
}
