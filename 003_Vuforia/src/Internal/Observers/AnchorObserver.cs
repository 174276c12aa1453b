/*
 * Manages the anchors of one native anchor observer. It validates names, asks the native side to
 * create anchors from a pose or a hit test, and keeps an AnchorInstance for each returned anchor
 * Id. Destruction runs the other way: disposing an instance fires its OnObserverDestroyed event,
 * which makes this observer destroy the native anchor and remove the map entry. Incoming
 * observations are routed by a private filter component to the instance whose Id matches the
 * observation's anchor Id. Poses move between Unity and native space through the engine's current
 * world offset and the virtual scene scale factor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vuforia.Internal.Core;
using Vuforia.Internal.NativeBridge;
using Vuforia.Internal.Utility;
using Vuforia.Internal.Utility.ExtensionMethods;

namespace Vuforia.Internal.Observers
{
    /// <summary>
    /// Vuforia implementation of AnchorObserver
    /// </summary>
    internal class AnchorObserver : ANativeObserver
    {
        public IDictionary<int, AnchorInstance> Anchors => mAnchorInstances;

        /// <summary>
        /// Constructor
        /// </summary>
        public AnchorObserver(IEngine engine, IVuObserver observer) : base(engine, observer)
        {
            AddComponent(new AnchorObservationFilterComponent(this));
        }

        /// <inheritdoc />
        protected override void OnDispose()
        {
            // Each instance's disposal removes its own map entry through
            // OnAnchorInstanceDestroyed, so the map is empty before the hit test results are
            // released.
            DestroyAllAnchors();

            mHitTestResults?.Dispose();
            mHitTestResults = null;
            
            base.OnDispose();
        }

        private AnchorInstance CreateAnchorInstance(string name, int anchorId, Vector3 position,
            Quaternion rotation)
        {
            if (mAnchorInstances.ContainsKey(anchorId))
            {
                throw new Exception("Anchor already exists");
            }

            var anchorInstance = new AnchorInstance(Engine, name, anchorId, position, rotation);
            anchorInstance.OnObserverDestroyed += OnAnchorInstanceDestroyed;
            mAnchorInstances.Add(anchorId, anchorInstance);
            return anchorInstance;
        }

        private void OnAnchorInstanceDestroyed(IObserver observer)
        {
            observer.OnObserverDestroyed -= OnAnchorInstanceDestroyed;

            var anchorInstance = (AnchorInstance)observer;
            var anchorId = anchorInstance.Id;

            ((IVuAnchorObserver)VuObserver).DestroyAnchor(anchorId);

            if (!mAnchorInstances.Remove(anchorId))
            {
                throw new Exception("Failed to destroy anchor");
            }
        }

        private void EnsureAnchorNameValidAndUnique(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new Exception("Invalid anchor name '" + name + "'");
            }

            // Name uniqueness is an exact, case-sensitive comparison over every existing instance.
            if(mAnchorInstances.Any(pair => pair.Value.Name == name))
            {
                throw new Exception("Anchor with the name '" + name + "' already exists");
            }
        }

        /// <inheritdoc />
        public AnchorInstance CreateMidAirAnchor(string name, Vector3 position, Quaternion rotation)
        {
            EnsureAnchorNameValidAndUnique(name);

            // Dividing by VirtualSceneScaleFactor turns scene units into metres; for example, a
            // factor of 2 maps a position of (4, 0, 2) to (2, 0, 1).
            var unityPose = new Core.Pose(position / VuforiaConfiguration.Instance.Vuforia.VirtualSceneScaleFactor, rotation,
                Vector3.one);

            // The world offset is removed so the native side receives the pose in its own frame.
            var nativePose = WorldOriginUtility.UnityToNative(unityPose, Engine.ObserverOffsetCalculator.CurrentOffset.Pose);

            var config = new VuAnchorCreationConfig
            {
                pose = nativePose.ConvertUnityPoseToNativePoseMatrix()
            };

            var anchorId = ((IVuAnchorObserver)VuObserver).CreateAnchor(config);

            if (!anchorId.HasValue)
            {
                throw new Exception("Failed to create mid-air anchor");
            }

            // The instance holds the pose as its published poses give it: in Unity space, in metres.
            return CreateAnchorInstance(name, anchorId.Value, unityPose.Position, rotation);
        }

        /// <inheritdoc />
        public AnchorInstance CreateHitTestAnchor(string name, HitTestResult hitTestResult)
        {
            EnsureAnchorNameValidAndUnique(name);

            var config = new VuAnchorCreationHitTestConfig
            {
                hitTest = hitTestResult.VuHitTest
            };

            var anchorId = ((IVuAnchorObserver)VuObserver).CreateAnchorWithHitTest(config);

            if (!anchorId.HasValue)
            {
                throw new Exception("Failed to create hit test anchor");
            }

            // HitTestResult.Position is in scaled scene units (see HitTest), so dividing brings
            // the stored position back to metres, the same as for a mid-air anchor.
            return CreateAnchorInstance(name, anchorId.Value,
                hitTestResult.Position / VuforiaConfiguration.Instance.Vuforia.VirtualSceneScaleFactor, hitTestResult.Rotation);
        }

        /// <inheritdoc />
        public HitTestResult HitTest(IVuCameraFrame frame, Vector2 point, VuHitTestHint hint, float deviceHeight)
        {
            // Only the most recent native result set is held. The previous set is disposed before
            // a new test runs, and OnDispose releases the last one.
            mHitTestResults?.Dispose();
            mHitTestResults = null;

            var config = new VuHitTestConfig
            {
                point = point.ToVuVector2(),
                frame = frame,
                hint = hint,
                deviceHeight = deviceHeight
            };

            mHitTestResults = ((IVuAnchorObserver)VuObserver).HitTest(config);

            if (mHitTestResults == null)
            {
                return null;
            }

            // Only the first result is used. It is converted from the native matrix into Unity
            // space with the current offset, then multiplied by the scale factor, so a factor of 2
            // turns a hit at (1, 0, 3) metres into (2, 0, 6).
            var hitTest = mHitTestResults[0];

            var nativePose = hitTest.Pose.ConvertNativePoseMatrixToUnityPose();
            var unityPose = WorldOriginUtility.NativeToUnity(nativePose, Engine.ObserverOffsetCalculator.CurrentOffset.Pose);

            return new HitTestResult(unityPose.Position * VuforiaConfiguration.Instance.Vuforia.VirtualSceneScaleFactor,
                unityPose.Rotation, hitTest);
        }

        /// <inheritdoc />
        public void DestroyAllAnchors()
        {
            // ToList copies the values because each Dispose removes its entry from the dictionary
            // during the loop.
            foreach (var anchorInstance in mAnchorInstances.Values.ToList())
            {
                anchorInstance.Dispose();
            }
        }

        private Dictionary<int, AnchorInstance> mAnchorInstances = new Dictionary<int, AnchorInstance>();

        private IVuHitTestResults mHitTestResults = null;

        #region PRIVATE_CLASSES

        /// <summary>
        /// Makes this observer a dispatcher: each anchor observation goes only to the matching
        /// active AnchorInstance. An unknown anchor Id yields null, so the observation is dropped.
        /// </summary>
        private class AnchorObservationFilterComponent : AObservationFilterComponent
        {
            private AnchorObserver mObserver;

            public AnchorObservationFilterComponent(IObserver observer) : base(observer)
            {
                mObserver = (AnchorObserver)observer;
            }

            protected override IObserver GetObservationHandlerInternal(IVuObservation observation)
            {
                var anchorObservation = (IVuAnchorObservation)observation;
                mObserver.mAnchorInstances.TryGetValue(anchorObservation.AnchorId, out AnchorInstance anchorInstance);
                return anchorInstance;
            }
        }

        #endregion // PRIVATE_CLASSES
    }
}
