namespace Vuforia.ARFoundation
{
    /// <summary>
    /// This class serves as the entry point for Vuforia to access the successfully loaded legacy or modern implementation of ARFoundation.
    /// The AR Foundation package is an optional dependency individual projects should install and load.
    /// If the ARFoundation package is found and installed it will be compiled and the legacy or modern implementation will be selected and loaded.
    /// If the implementation are not found or set for whatever reason, a NullARFoundationFacade will be returned instead.
    /// </summary>
    public static class ARFoundationFacade
    {
        private static IARFoundationFacade sInstance;

        public static IARFoundationFacade Instance
        {
            get
            {
                // Double-checked creation of the null fallback: the second check inside the lock
                // stops two threads from each creating one.
                if (sInstance == null)
                {
                    lock (sPadlock)
                    {
                        if (sInstance == null)
                        {
                            sInstance = new Internal.ARFoundation.NullARFoundationFacade();
                        }
                    }
                }

                return sInstance;
            }

            // The setter takes no lock, so an assignment racing with the first read may be
            // overwritten by the fallback.
            set => sInstance = value;
        }

        static object sPadlock = new object();
    }
}
