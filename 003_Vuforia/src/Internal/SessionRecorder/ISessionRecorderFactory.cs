namespace Vuforia.Internal.SessionRecorder
{
    internal interface ISessionRecorderFactory
    {
        /// <summary>
        /// The recorder working through the engine's session recorder controller.
        /// </summary>
        ISessionRecorder CreateSessionRecorder(IVuEngine engine);
    }
}
