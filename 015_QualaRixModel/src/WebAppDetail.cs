/*
 * Describes one app with ids, names, logo, score, download count, version, size and download
 * links. IsChecked is the only bool; every other property is a string, so values such as score,
 * size or versionCode must be parsed before any arithmetic.
 */
using QualaRix.Model.Service;
using Newtonsoft.Json;

namespace QualaRix.Model
{
    public class WebAppDetail: BaseModel
    {
        public bool IsChecked { get; set; }

        public string channelName { get; set; }

        public string apkId { get; set; }

        public string apkLogoPath { get; set; }

        public string apkName { get; set; }

        public string score { get; set; }

        public string lastModified { get; set; }

        public string downloadNum { get; set; }

        public string packageName { get; set; }

        public string versionCode { get; set; }

        public string versionName { get; set; }

        public string size { get; set; }

        public string apkDownloadPath { get; set; }

        public string isHD { get; set; }

        public string iconName { get; set; }

        public string suiteApkUrl { get; set; }
    }
}
