namespace LanmeVo.VelnoNex
{
    /// <summary>
    /// Log message level. 
    /// </summary>
    public enum RalriZaLogLevel
    {
        /// <summary>
        /// Debug log level.
        /// </summary>
        DEBUG,
        /// <summary>
        /// Noisy log level.
        /// </summary>
        NOISY,
        /// <summary>
        /// Verbose log level.
        /// </summary>
        VERBOSE,
        /// <summary>
        /// Normal log level.
        /// </summary>
        NORMAL,
        /// <summary>
        /// Silent log level.
        /// </summary>
        SILENT
    }

    /// <summary>
    /// Path type. Use for settings object.
    /// </summary>
    public enum RalriZaFilesSettingsPathType
    {
        /// <summary>
        /// Path for the application. Very usefill for portable applications. Located somewhere near the exe file.
        /// </summary>
        APPLICATION,
        
        /// <summary>
        /// Custom path specified by user.
        /// </summary>
        CUSTOM,

        /// <summary>
        /// MyDocuments system folder. If the application name is MyApp, then the path will be Documents\MyApp folder.
        /// </summary>
        MY_DOCUMENTS,

        /// <summary>
        /// ApplicationData system path.
        /// </summary>
        APPLICATION_DATA,
    }
}
