namespace Vuforia
{
    /// <summary>
    /// Whether the classifier of a validation area has been trained. Starts at 1.
    /// </summary>
    internal enum VuValidationAreaTrainingStatus
    {
        UNTRAINED = 1,
        TRAINED = 2
    }
}
