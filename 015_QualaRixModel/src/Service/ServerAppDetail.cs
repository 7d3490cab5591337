/*
 * Maps an app description in JSON to properties through Newtonsoft.Json. Each JsonProperty
 * attribute names the lower camel case key, so "packageName" fills PackageName. The class derives
 * from BaseModel, and AppDetail builds on it, including an icon file path made from PackageName.
 */
using Newtonsoft.Json;

namespace QualaRix.Model.Service
{
    /// <summary>
    /// APP详情
    /// </summary>
    public class ServerAppDetail : BaseModel
    {
        /// <summary>
        /// APP名字
        /// </summary>
        [JsonProperty("appName")]
        public string AppName
        {
            get;
            set;
        }

        /// <summary>
        /// APP包名
        /// </summary>
        [JsonProperty("packageName")]
        public string PackageName
        {
            get;
            set;
        }

        /// <summary>
        /// APP最后更新时间
        /// </summary>
        [JsonProperty("lastUpdateTime")]
        public string LastUpdateTime
        {
            get;
            set;
        }

        /// <summary>
        /// 是否系统应用
        /// </summary>
        [JsonProperty("isSystemApp")]
        public bool IsSystemApp
        {
            get;
            set;
        }

        [JsonProperty("moveAble")]
        public bool MoveAble
        {
            get;
            set;
        }

        /// <summary>
        /// 安装位置
        /// </summary>
        [JsonProperty("installLocation")]
        public string InstallLocation
        {
            get;
            set;
        }

        /// <summary>
        /// APP版本号
        /// </summary>
        [JsonProperty("currentVersionCode")]
        public int CurrentVersionCode
        {
            // When a key such as currentVersionCode is absent from the JSON, the property keeps
            // its default: 0 for int and false for the bool flags.
            get;
            set;
        }

        [JsonProperty("currentVersionName")]
        public string CurrentVersionName
        {
            get;
            set;
        }

        /// <summary>
        /// APP大小：表面上是M，实际转换是M好KB为单位
        /// </summary>
        [JsonProperty("size")]
        public string Size
        {
            // Kept as the raw string from the JSON, so no number parsing or unit conversion
            // happens here.
            get;
            set;
        }

        [JsonProperty("isInInternal")]
        public bool IsInInternal
        {
            get;
            set;
        }


    }
}
