/*
 * Gives each single-target native observer the same four components. Their order matters because
 * GetComponent returns the first match and publishers run after processors in
 * AObserver.ProcessObservation.
 */
using Vuforia.Internal.Core;

namespace Vuforia.Internal.Observers
{
    /// <summary>
    /// Native single target observer wrapper
    /// </summary>
    internal abstract class ASingleTargetObserver : ANativeObserver, IObserverWithName
    {
        /// <inheritdoc />
        public abstract string Name { get; }

        protected ASingleTargetObserver(IEngine engine, IVuObserver vuObserver) : base(engine, vuObserver)
        {
            AddComponent(new PoseCalculatorComponent(this));
            AddComponent(new OffsetComponent(this));
            AddComponent(new TargetStatusFromPoseInfoComponent(this));
            AddComponent(new PosePublisherComponent(this));
        }
    }
}
