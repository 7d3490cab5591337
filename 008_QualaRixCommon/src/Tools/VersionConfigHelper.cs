using System.IO;
using System.Xml;

namespace QualaRix.Common.Tools
{
    /// <summary>
    /// The program's own version file, Config/version.xml beside the exe:
    /// &lt;version&gt;&lt;code/&gt;&lt;ProCode/&gt;&lt;DateCode/&gt;&lt;/version&gt;. code is the inner version the
    /// upgrade check sends, ProCode the version shown to the user, DateCode the day of the year
    /// on which the user put an offered upgrade off. update.exe writes code and ProCode.
    /// </summary>
    public class VersionConfigHelper
    {
        public static string VersionFilePath = Path.Combine(AppConfig.BaseDirectory, "Config", "version.xml");

        public static string UpdateDownloadTempDirectoryPath => AppConfig.BaseUpdateAppDownloadTempDirectoryPath;

        public static string UpdateFilesTempDirectoryPath => AppConfig.UpdateAppDownFilesTempDirectoryPath;

        public static string GetVersionCode()
        {
            return Read("code");
        }

        public static string GetProVersionCode()
        {
            return Read("ProCode");
        }

        public static string GetDateCode()
        {
            return Read("DateCode");
        }

        public static void SetDateCode(string dateCode)
        {
            Write("DateCode", dateCode);
        }

        private static string Read(string name)
        {
            if (!File.Exists(VersionFilePath))
            {
                return string.Empty;
            }
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(VersionFilePath);
            XmlNode node = doc.SelectSingleNode("/version/" + name);
            return node == null ? string.Empty : node.InnerText;
        }

        internal static void Write(string name, string value, string file = null)
        {
            file = file ?? VersionFilePath;
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            if (File.Exists(file))
            {
                doc.Load(file);
            }
            else
            {
                string folder = Path.GetDirectoryName(file);
                if (!string.IsNullOrEmpty(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                doc.AppendChild(doc.CreateElement("version"));
            }
            XmlNode node = doc.SelectSingleNode("/version/" + name);
            if (node == null)
            {
                node = doc.DocumentElement.AppendChild(doc.CreateElement(name));
            }
            node.InnerText = value;
            doc.Save(file);
        }
    }
}
