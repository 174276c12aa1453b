namespace Vuforia.Internal.Utility.Environment
{
    /// <summary>
    /// The platforms that need their own handling, for example for permissions.
    /// </summary>
    internal enum VuforiaPlatform
    {
        ANDROID,
        IOS,
        UWP,
        OTHER
    }

    /// <summary>
    /// Tells which platform the player runs on.
    /// </summary>
    internal interface IPlatformEvaluator
    {
        VuforiaPlatform GetRuntimePlatform();
    }
}
