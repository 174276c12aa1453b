/*
 * Declares a label that exposes only its name, which IVuValidationAreaObserver lists in
 * AvailableLabels.
 */
namespace Vuforia
{
    internal interface IVuValidationAreaLabel
    {
        string Name { get; }
    }
}
