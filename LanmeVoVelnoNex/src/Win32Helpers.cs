using System;

namespace LanmeVo.VelnoNex
{
    /// <summary>
    /// Helpers about the Windows version the program runs on.
    /// </summary>
    public static class Win32Helpers
    {
        /// <summary>
        /// True on Windows NT 6.0 (Vista) and later; false on older Windows and on other systems.
        /// </summary>
        public static Boolean IsVistaOrHigher
        {
            get
            {
                return (Environment.OSVersion.Platform == PlatformID.Win32NT) && (Environment.OSVersion.Version.Major >= 6);
            }
        }
    }
}
