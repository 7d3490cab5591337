using System;

namespace QualaRix.Common
{
    /// <summary>
    /// The operating system the program runs on.
    /// </summary>
    public class SystemVersion
    {
        public static bool IsWindowsXP
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major == 5; }
        }

        public static string OSVersion()
        {
            return Environment.OSVersion.VersionString;
        }
    }
}
