using Vuforia.Internal.Observers;

namespace Vuforia.Internal.Core
{
    /// <summary>
    /// Creates the offset calculator for a run; the simulator applies no offset.
    /// </summary>
    internal interface IObserverOffsetCalculatorFactory
    {
        IObserverOffsetCalculator Create(bool isSimulatorMode = false);
    }
}
