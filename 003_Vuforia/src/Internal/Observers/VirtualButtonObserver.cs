/*
 * Exposes a native virtual button observer. Sensitivity and area are converted between Unity-side
 * and native types on each get or set. Every observation from the publisher component is turned
 * into a VirtualButtonState and raised through OnVirtualButtonUpdated. The handler is attached in
 * the constructor and detached in OnDispose before base disposal.
 */
namespace Vuforia.Internal.Observers
{
    using System;
    using NativeBridge;
    using Vuforia.Utility.ExtensionMethods;

    internal class VirtualButtonObserver : ANativeObserver
    {
        private readonly IVuVirtualButtonObserver mVirtualButtonObserver;

        public event Action<Core.VirtualButtonState> OnVirtualButtonUpdated;

        public VirtualButtonObserver(Core.IEngine engine, IVuVirtualButtonObserver virtualButtonObserver)
            : base(engine, virtualButtonObserver)
        {
            mVirtualButtonObserver = virtualButtonObserver;
            this.AddComponent(new ObservationPublisherComponent(this)).OnObservation += OnObservation;
        }

        protected override void OnDispose()
        {
            this.GetComponent<ObservationPublisherComponent>().OnObservation -= OnObservation;
            base.OnDispose();
        }

        public Sensitivity Sensitivity => mVirtualButtonObserver.Sensitivity.ToSensitivity();

        public RectangleData Area => mVirtualButtonObserver.Area.ToRectangleData();

        /// <summary>
        /// This is the raw native handle of the associated observer, passed through without
        /// wrapping.
        /// </summary>
        public IntPtr AssociatedObserver => mVirtualButtonObserver.AssociatedObserver;

        public bool SetSensitivity(Sensitivity sensitivity) =>
            mVirtualButtonObserver.SetSensitivity(sensitivity.ToVuVirtualButtonSensitivity());

        public bool SetArea(RectangleData area) =>
            mVirtualButtonObserver.SetArea(area.ToVuRectangle());

        private void OnObservation(IObserverComponent component, IVuObservation observation)
        {
            // Each observation routed here is cast to IVuVirtualButtonObservation; an observation
            // of another type throws InvalidCastException.
            var state = ((IVuVirtualButtonObservation)observation).Info.state.ToVirtualButtonState();

            OnVirtualButtonUpdated?.Invoke(state);
        }
    }
}
