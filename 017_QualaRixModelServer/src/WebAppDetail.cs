namespace QualaRix.Model.Server
{
    /// <summary>
    /// Store app entry; versionCode is a string here, unlike the int in ServerAppDetail, so parse
    /// before comparing.
    /// </summary>
    public class WebAppDetail : BaseModel
    {
        /// <summary>
        /// 应用Id
        /// </summary>
        public string apkId { get; set; }

        /// <summary>
        /// logo
        /// </summary>
        public string apkLogoPath { get; set; }

        /// <summary>
        /// 应用名称
        /// </summary>
        public string apkName { get; set; }

        /// <summary>
        /// 应用评分
        /// </summary>
        public string score { get; set; }

        /// <summary>
        /// 应用最新版本更新时间
        /// </summary>
        public string lastModified { get; set; }

        /// <summary>
        /// 应用下载次数
        /// </summary>
        public string downloadNum { get; set; }

        /// <summary>
        /// 应用的packagename
        /// </summary>
        public string packageName { get; set; }

        /// <summary>
        /// 应用的versionCode
        /// </summary>
        public string versionCode { get; set; }

        /// <summary>
        /// 应用的versionName
        /// </summary>
        public string versionName { get; set; }

        /// <summary>
        /// 应用的安装文件大小
        /// </summary>
        public string size { get; set; }

        /// <summary>
        /// 应用的下载路径
        /// </summary>
        public string apkDownloadPath { get; set; }
    }
}
