/*
 * Extracts every entry with DotNetZip. Any failure, such as a missing file, a damaged archive or a
 * locked target, is logged and returned as false.
 */
using System;
using Ionic.Zip;

namespace QualaRix.Common.Tools
{
    /// <summary>
    /// Unpacks a zip file into a folder, overwriting what is there.
    /// </summary>
    public class FileCompressionHelper
    {
        public static bool Decompress(string zipFile, string folder)
        {
            try
            {
                using (ZipFile zip = new ZipFile(zipFile))
                {
                    // Existing files in the folder that are not in the archive are left in place.
                    zip.ExtractAll(folder, ExtractExistingFileAction.OverwriteSilently);
                }
                return true;
            }
            catch (Exception ex)
            {
                LoggingHelper.Error("解压文件失败：" + zipFile, ex);
                return false;
            }
        }
    }
}
