/*
 * Keeps one VuMarkBehaviour per VuMark instance the observer is tracking, reusing idle behaviours
 * and cloning the template when none are idle. The constructor subscribes to the observer's
 * events. A start event takes a behaviour from the untracked cache and maps the instance to it. A
 * stop event removes that mapping and returns the behaviour to the cache.
 * CleanUntrackedBehavioursCache destroys every idle clone but keeps the template, and Dispose
 * calls it before unsubscribing.
 */
using System.Linq;

namespace Vuforia
{
    internal class VuMarkInstancesManager
    {
        private Vuforia.Internal.Observers.VuMarkObserver Observer
        {
            get;
        }

        private VuMarkBehaviour Template
        {
            get;
        }

        /// <summary>
        /// Holds each tracked instance and the behaviour showing it; StartTrackingInstance moves a
        /// behaviour from the cache into this map, and StopTrackingInstance moves it back.
        /// </summary>
        private System.Collections.Generic.Dictionary<Vuforia.Internal.Observers.VuMarkInstance, VuMarkBehaviour>
            mTrackedBehaviours = new System.Collections.Generic.Dictionary<Vuforia.Internal.Observers.VuMarkInstance,
                VuMarkBehaviour>();

        /// <summary>
        /// Holds idle behaviours; it starts with only the template, so the first tracked instance
        /// uses the template itself and only the second needs a clone.
        /// </summary>
        private System.Collections.Generic.List<VuMarkBehaviour> mUntrackedBehavioursCache =
            new System.Collections.Generic.List<VuMarkBehaviour>();

        public VuMarkInstancesManager(
            VuMarkBehaviour template,
            Vuforia.Internal.Observers.VuMarkObserver observer
        )
        {
            Template = template;
            Observer = observer;
            observer.OnStartedTrackingInstance += StartTrackingInstance;
            observer.OnStoppedTrackingInstance += StopTrackingInstance;
            observer.OnDisposedOfAllNativeInstances += OnDisposedOfAllNativeInstances;
            mUntrackedBehavioursCache.Add(template);
            template.OnBehaviourDestroyed += OnBehaviourDestroyed;
        }

        public void Dispose()
        {
            Observer.StopTrackingAllInstances();

            CleanUntrackedBehavioursCache();

            Observer.OnStartedTrackingInstance -= StartTrackingInstance;
            Observer.OnStoppedTrackingInstance -= StopTrackingInstance;
            Observer.OnDisposedOfAllNativeInstances -= OnDisposedOfAllNativeInstances;

            System.GC.SuppressFinalize(this);
        }

        private VuMarkBehaviour CloneTemplate()
        {
            var wasTemplateInEditor = Template.IsInitializedInEditor();

            // set false so the clone doesn't automatically register the observer
            Template.SetInitializedInEditor(false);

            var newVuMarkBehaviour = UnityEngine.Object
                .Instantiate(Template.gameObject)
                .GetComponent<VuMarkBehaviour>();

            // restore the template's state only after the clone has been created
            Template.SetInitializedInEditor(wasTemplateInEditor);

            // Subscribing here lets a destroyed clone remove itself from the idle cache.
            newVuMarkBehaviour.OnBehaviourDestroyed += OnBehaviourDestroyed;

            return newVuMarkBehaviour;
        }

        private void StartTrackingInstance(Vuforia.Internal.Observers.VuMarkInstance instance)
        {
            var vuMarkBehaviour = GetVuMarkBehaviourFromCache();
            // Dictionary.Add throws if this instance is already mapped, and by then the behaviour
            // has already left the cache.
            mTrackedBehaviours.Add(instance, vuMarkBehaviour);
            vuMarkBehaviour.RegisterObserver(instance);
        }

        private VuMarkBehaviour GetVuMarkBehaviourFromCache()
        {
            if (mUntrackedBehavioursCache.Count == 0)
            {
                return CloneTemplate();
            }

            // Takes from the front while stops append to the back, so the longest-idle behaviour
            // is reused first.
            var vuMarkBehaviour = mUntrackedBehavioursCache[0];
            mUntrackedBehavioursCache.RemoveAt(0);

            return vuMarkBehaviour;
        }

        private void StopTrackingInstance(Vuforia.Internal.Observers.VuMarkInstance instance)
        {
            // The indexer throws KeyNotFoundException for an instance that was never started.
            var vuMarkBehaviour = mTrackedBehaviours[instance];
            mTrackedBehaviours.Remove(instance);
            // The template goes back to observing the observer itself instead of being
            // unregistered like a clone.
            if (vuMarkBehaviour == Template)
            {
                vuMarkBehaviour.RegisterObserver(Observer);
            }
            else
            {
                vuMarkBehaviour.UnregisterObserver();
            }

            mUntrackedBehavioursCache.Add(vuMarkBehaviour);
        }

        private void OnBehaviourDestroyed(ObserverBehaviour behaviour)
        {
            behaviour.OnBehaviourDestroyed -= OnBehaviourDestroyed;
            // List.Remove does nothing when the behaviour is not idle, so a tracked behaviour
            // stays in the map.
            mUntrackedBehavioursCache.Remove((VuMarkBehaviour)behaviour);
        }

        public void CleanUntrackedBehavioursCache()
        {
            // For example, a cache of template, A and B becomes just the template, and A and B are
            // destroyed.
            var behavioursToDeactivate = mUntrackedBehavioursCache.Where(b => b != Template).ToList();
            mUntrackedBehavioursCache =
                mUntrackedBehavioursCache
                    .Except(behavioursToDeactivate)
                    .ToList();

            foreach (var behaviour in behavioursToDeactivate.Select(b => b))
            {
                if (behaviour != null)
                {
                    // Unsubscribing first stops the destroy callback from reaching this manager
                    // for a clone it has already dropped.
                    behaviour.OnBehaviourDestroyed -= OnBehaviourDestroyed;
                    UnityEngine.Object.Destroy(behaviour.gameObject);
                }
            }
        }

        private void OnDisposedOfAllNativeInstances(Vuforia.Internal.Observers.VuMarkObserver observer)
        {
            // With every native instance gone, the idle clones are no longer needed.
            CleanUntrackedBehavioursCache();
        }
    }
}
