namespace Vuforia.Internal.Observers
{
    using Utility;
    using System.Collections.Generic;
    using Vuforia.Utility.ExtensionMethods;

    class BarcodeInstance : AObserver
    {
        bool mActivated;

        /// Provides the Instance of the Barcode this belongs to
        public BarcodeObserver BarcodeObserver { get; }
        /// Provides the Instance ID associated with this barcode instance
        public int InstanceId { get; }
        /// Provides the Activation state of the instance
        public override bool Activated => mActivated;

        /// Constructor
        internal BarcodeInstance(BarcodeObserver observer, int instanceId)
            : base(observer.Engine, instanceId)
        {
            this.BarcodeObserver = observer;
            this.InstanceId = instanceId;
        }

        /// Called to toggle the Activation to true
        protected override bool DoActivate()
        {
            mActivated = true;
            return true;
        }

        /// Called to toggle the Activation to false
        protected override bool DoDeactivate()
        {
            mActivated = false;
            return true;
        }
    }
}
