namespace QualaRix.Common
{
    /// <summary>
    /// Addresses and folders of the new-generation parts; the hosts and folders are those of
    /// QualaRix.Model.AppConfig.
    /// </summary>
    public class AppConfig
    {
        public static string CheckUpdateApp => "http://appstore.example/checkAllUpdate.php?";

        public static string SearchKeyWordUrl => "http://appstore.example/search.php";

        public static string CheckUpdatePCSuite => "http://appstore.example/updateSuite.php?";

        public static string StatisticalAnalysisUrl => "http://appstore.example/statistics.php";

        public static string PopDeviceInfoListUrl => "http://appstore.example/popDeviceInfoList.php";

        public static string BaseDirectory = System.AppDomain.CurrentDomain.BaseDirectory ?? "";

        public static string BaseProgramDataDirectory = @"C:\Users\Public\Documents\QualaRix\";

        public static string DESKey = "CHANGEME";

        /// <summary>
        /// 统计上报校验码
        /// </summary>
        public static readonly string ConnectedDeviceFeedBackkCode = "FEEDBACK_CODE";

        /// <summary>
        /// 程序升级包下载位置
        /// </summary>
        public static readonly string BaseUpdateAppDownloadTempDirectoryPath = BaseDirectory + "AppUpdateTempFile\\";

        /// <summary>
        /// 解压文件及手机导出应用位置
        /// </summary>
        public static readonly string UpdateAppDownFilesTempDirectoryPath = BaseDirectory + "AppFiles\\";

        /// <summary>
        /// 上传到手机的资源根目录；各类资源目录在连接手机后按其外部存储重设
        /// </summary>
        public static string ResourceUploadRootPath = "/sdcard/qualaRix/";

        public static string PicturesUploadPath = "/sdcard/qualaRix/Pictures/";

        public static string MusicUploadPath = "/sdcard/qualaRix/Music/";

        public static string VideoUploadPath = "/sdcard/qualaRix/Movies/";

        public static string EboookUPloadPath = "/sdcard/subook/suite/";
    }
}
