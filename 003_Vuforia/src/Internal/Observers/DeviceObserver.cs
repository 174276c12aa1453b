/*
 * Represents the device pose observer, exposing static mode and whether pose publishing was
 * switched off when it was built.
 */
using UnityEngine;
using Vuforia.Internal.NativeBridge;
using Vuforia.Internal.Utility.ExtensionMethods;

namespace Vuforia.Internal.Observers
{
    internal class DeviceObserver : ASingleTargetObserver
    {
        public override string Name => "DeviceObserver";

        internal IVuDevicePoseObserver DevicePoseObserver => (IVuDevicePoseObserver)VuObserver;

        public bool StaticMode => ((IVuDevicePoseObserver)VuObserver).StaticMode;

        public bool IsUpdatesDisabled { get; }

        public DeviceObserver(Core.IEngine engine, IVuDevicePoseObserver vuObserver, bool disableUpdates)
            : base(engine, vuObserver)
        {
            // A true disableUpdates disables the pose publisher component, and IsUpdatesDisabled
            // records that choice; the property has no setter.
            var publisherComp = GetComponent<PosePublisherComponent>();
            publisherComp.Enabled = !disableUpdates;
            IsUpdatesDisabled = disableUpdates;
        }

        /// <summary>
        /// Returns the native success flag; StaticMode reads the value back from native rather than
        /// caching it.
        /// </summary>
        public bool SetStaticMode(bool value)
        {
            return ((IVuDevicePoseObserver)VuObserver).SetStaticMode(value);
        }
    }
}
