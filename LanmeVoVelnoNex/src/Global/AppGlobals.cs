/*
 * Holds process-wide lazily created singletons: a started logger and a files-settings object. Each
 * is built on first access of its property and returned on every later access.
 */
namespace LanmeVo.VelnoNex.Global
{
    /// <summary>
    /// Class of global functions.
    /// </summary>
    public static class AppGlobals
    {
        private static RalriZaLogger FGlobalLogger;

        private static readonly object FLoggerLock = new object();

        private static RalriZaGlobalFilesSettings FGlobalFilesSettings;

        /// <summary>
        /// Global service system logger.
        /// </summary>
        public static RalriZaLogger Log
        {
            get
            {
                // The lock ensures that threads racing on first access create and start only one
                // logger.
                lock (FLoggerLock)
                {
                    if (FGlobalLogger == null)
                    {
                        InitializeLogger();
                    }
                }

                // Reads outside the lock. After initialization the field is never reassigned here.
                return FGlobalLogger;
            }
        }

        /// <summary>
        /// Files settings.
        /// </summary>
        public static RalriZaGlobalFilesSettings GlobalFilesSettings
        {
            get
            {
                if (FGlobalFilesSettings == null)
                {
                    FGlobalFilesSettings = new RalriZaGlobalFilesSettings();
                }

                return FGlobalFilesSettings;
            }
        }

        
        /// <summary>
        /// Called only from Log while FLoggerLock is held. Start runs before the logger is
        /// published to other callers.
        /// </summary>
        private static void InitializeLogger()
        {
            FGlobalLogger = new RalriZaLogger();
            FGlobalLogger.AutoStartStopMarks = false;
            FGlobalLogger.Start();
        }
    }
}
