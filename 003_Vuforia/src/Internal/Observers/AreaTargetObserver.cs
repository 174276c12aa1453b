/*
 * Wraps a native area-target observer, exposing its target name, size and bounding box, plus the
 * option to feed it external positions. Size is first read from the native observer, then
 * refreshed from the target info of each observation that reaches the
 * ObservationPublisherComponent. The external-position setters pass values through to the native
 * side and log an error when it rejects them.
 */
using UnityEngine;
using Vuforia.Internal.Core;
using Vuforia.Internal.NativeBridge;
using Vuforia.Internal.Utility;
using Vuforia.Internal.Utility.ExtensionMethods;

namespace Vuforia.Internal.Observers
{
    /// <summary>
    /// Vuforia implementation of AreaTargetObserver
    /// </summary>
    internal class AreaTargetObserver : ASingleTargetObserver
    {
        /// <inheritdoc />
        public override string Name => ((IVuAreaTargetObserver)VuObserver).TargetName;

        /// <inheritdoc />
        public Vector3 Size { get; private set; }

        /// <inheritdoc />
        public bool RequiresExternalPositions => ((IVuAreaTargetObserver)VuObserver).RequiresExternalPositions;

        /// <summary>
        /// Constructor
        /// </summary>
        public AreaTargetObserver(IEngine engine, IVuAreaTargetObserver vuObserver) : base(engine, vuObserver)
        {
            Size = vuObserver.TargetSize.ToVector3();

            // The publisher is added after the four components from ASingleTargetObserver, so it
            // runs after the other publishers in the publisher pass.
            var observationPublisher = AddComponent(new ObservationPublisherComponent(this));
            observationPublisher.OnObservation += OnObservation;
        }

        /// <inheritdoc />
        protected override void OnDispose()
        {
            var observationPublisher = GetComponent<ObservationPublisherComponent>();
            // The handler is removed before base cleanup disposes the native observer.
            observationPublisher.OnObservation -= OnObservation;

            base.OnDispose();
        }

        private void OnObservation(IObserverComponent component, IVuObservation observation)
        {
            var areaTargetObservation = (IVuAreaTargetObservation)observation;
            var areaTargetInfo = areaTargetObservation.TargetInfo;
            // Size follows the latest observation, so it can differ from the value read at
            // construction.
            Size = areaTargetInfo.size.ToVector3();
        }

        /// <inheritdoc />
        public bool SetExternal2DPosition(Vector2 position, float horizontalAccuracy)
        {
            // The position is converted to the native vector type as given, with no scale factor
            // or world offset applied.
            var result = ((IVuAreaTargetObserver)VuObserver).SetExternal2DPosition(position.ToVuVector2(), horizontalAccuracy);
            if (!result)
            {
                Log.Error("Failed to set external position. The AreaTarget must be active and horizontalAccuracy value must be positive.");
            }

            return result;
        }

        /// <inheritdoc />
        public bool SetExternal3DPosition(Vector3 position, float horizontalAccuracy, float verticalAccuracy)
        {
            var result = ((IVuAreaTargetObserver)VuObserver).SetExternal3DPosition(position.ToVuVector3(), horizontalAccuracy, verticalAccuracy);
            if (!result)
            {
                Log.Error("Failed to set external position. The AreaTarget must be active and horizontalAccuracy and verticalAccuracy values must be positive.");
            }

            return result;
        }

        /// <inheritdoc />
        public Bounds GetBoundingBox()
        {
            return ((IVuAreaTargetObserver)VuObserver).BoundingBox.ConvertNativeAABBToObserverBounds(VuObserver.ObserverType);
        }
    }
}
