/*
 * Chooses the offset calculator: simulator mode gets NullObserverOffsetCalculator, and any other
 * call gets ObserverOffsetCalculator.
 */
using Vuforia.Internal.Observers;

namespace Vuforia.Internal.Core
{
    internal class ObserverOffsetCalculatorFactory : IObserverOffsetCalculatorFactory
    {
        public IObserverOffsetCalculator Create(bool isSimulatorMode = false)
        {
            if(isSimulatorMode)
            {
                return new NullObserverOffsetCalculator();
            }

            return new ObserverOffsetCalculator();
        }
    }
}
