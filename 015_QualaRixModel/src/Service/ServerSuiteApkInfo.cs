/*
 * Reads the JSON key versionCode as an integer into VersionCode.
 */
using Newtonsoft.Json;

namespace QualaRix.Model.Service
{
    public class ServerSuiteApkInfo
    {
        [JsonProperty("versionCode")]
        public int VersionCode { get; set; }
    }
}
