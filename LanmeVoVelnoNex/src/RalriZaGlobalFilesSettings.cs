using System;
using System.Reflection;

namespace LanmeVo.VelnoNex
{
    /// <summary>
    /// Where the framework keeps its files: settings, form states and the log.
    /// </summary>
    public class RalriZaGlobalFilesSettings
    {
        private RalriZaFilesSettingsPathType FPathType;
        private string FCustomPath;
        private string FApplicationName;

        public RalriZaGlobalFilesSettings()
        {
            Assembly lEntryAssembly = Assembly.GetEntryAssembly();

            FPathType = RalriZaFilesSettingsPathType.APPLICATION_DATA;
            FApplicationName = (lEntryAssembly != null) ? lEntryAssembly.GetName().Name : "";
        }

        public RalriZaFilesSettingsPathType PathType
        {
            get { return FPathType; }
            set { FPathType = value; }
        }

        /// <summary>
        /// The folder used when PathType is CUSTOM.
        /// </summary>
        public string CustomPath
        {
            get { return FCustomPath; }
            set { FCustomPath = value; }
        }

        /// <summary>
        /// Names the application's folder under My Documents or Application Data, and its log file.
        /// </summary>
        public string ApplicationName
        {
            get { return FApplicationName; }
            set { FApplicationName = value; }
        }

        /// <summary>
        /// The folder that PathType selects.
        /// </summary>
        public string Path
        {
            get
            {
                switch (FPathType)
                {
                    case RalriZaFilesSettingsPathType.APPLICATION:
                        return AppDomain.CurrentDomain.BaseDirectory;
                    case RalriZaFilesSettingsPathType.CUSTOM:
                        return FCustomPath;
                    case RalriZaFilesSettingsPathType.MY_DOCUMENTS:
                        return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), FApplicationName);
                    default:
                        return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), FApplicationName);
                }
            }
        }
    }
}
