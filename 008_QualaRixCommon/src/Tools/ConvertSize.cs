using System;

namespace QualaRix.Common.Tools
{
    /// <summary>
    /// Byte counts as the sizes the screens show.
    /// </summary>
    public class ConvertSize
    {
        /// <summary>"12.34KB", with the given number of decimals.</summary>
        public static string ByteToKB(double bytes, int decimals)
        {
            return Math.Round(bytes / 1024, decimals) + "KB";
        }

        /// <summary>"1.2MB", with the given number of decimals.</summary>
        public static string ByteToMB(double bytes, int decimals)
        {
            return Math.Round(bytes / 1024 / 1024, decimals) + "MB";
        }

        /// <summary>"1.23M"</summary>
        public static string ByteToM(double bytes)
        {
            return Math.Round(bytes / 1024 / 1024, 2) + "M";
        }
    }
}
