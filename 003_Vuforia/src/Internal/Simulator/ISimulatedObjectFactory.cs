namespace Vuforia.Internal.Simulator
{
    internal interface ISimulatedObjectFactory
    {
        /// <summary>
        /// Returns null for an observer type the simulator does not support.
        /// </summary>
        ISimulatedObject CreateSimulatedObject(ObserverBehaviour behaviour);
    }
}
