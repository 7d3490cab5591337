using System;
using System.IO;

namespace QualaRix.Common.Tools
{
    /// <summary>
    /// The .apk a second start of the program hands to the running one: written to a file in the
    /// program data folder, read back by the running program.
    /// </summary>
    public class GetConfigureFolderPath
    {
        private static readonly string RelativeApkFile = AppConfig.BaseProgramDataDirectory + @"Config\RelativeApk.txt";

        public static bool SaveRelativeApkPath(string apkPath)
        {
            try
            {
                string folder = Path.GetDirectoryName(RelativeApkFile);
                if (!string.IsNullOrEmpty(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                File.WriteAllText(RelativeApkFile, apkPath);
                return true;
            }
            catch (Exception ex)
            {
                LoggingHelper.Error("保存待安装的应用路径失败", ex);
                return false;
            }
        }

        public static string GetRelativeApkPath()
        {
            return File.Exists(RelativeApkFile) ? File.ReadAllText(RelativeApkFile) : string.Empty;
        }
    }
}
