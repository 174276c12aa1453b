/*
 * Creates a session recorder by building a native recorder controller from the engine and wrapping
 * it, throwing if no controller is returned.
 */
using System;

namespace Vuforia.Internal.SessionRecorder
{
    class SessionRecorderFactory : ISessionRecorderFactory
    {
        public ISessionRecorder CreateSessionRecorder(IVuEngine engine)
        {
            VuSessionRecorderController vuController = VuSessionRecorderController.Create(engine as VuEngine);

            if (vuController == null)
            {
                throw new Exception("Failed to create SessionRecorder");
            }

            return new Vuforia.SessionRecorder(vuController);
        }
    }
}
