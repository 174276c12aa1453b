namespace Vuforia
{
    /// <summary>
    /// Marks a config that an engine config set collects before the engine is created. Each config
    /// type is held at most once per set.
    /// </summary>
    internal interface IVuEngineConfig
    {
    }
}
