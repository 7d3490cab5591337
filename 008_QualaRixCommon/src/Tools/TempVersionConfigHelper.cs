using System.IO;

namespace QualaRix.Common.Tools
{
    /// <summary>
    /// Writes the versions of a downloaded upgrade into tempversion.xml, the file update.exe's
    /// update.TempVersionConfigHelper reads (/version/code and /version/ProCode).
    /// </summary>
    public class TempVersionConfigHelper
    {
        public readonly static string _versionConfigFilePath = AppConfig.BaseProgramDataDirectory + @"Config\tempversion.xml";

        public static void SetVersionCode(string versionCode)
        {
            VersionConfigHelper.Write("code", versionCode, _versionConfigFilePath);
        }

        public static void SetProVersionCode(string proVersionCode)
        {
            VersionConfigHelper.Write("ProCode", proVersionCode, _versionConfigFilePath);
        }
    }
}
