namespace QualaRix.Model
{
    public class AppConfig
    {
        /// <summary>
        /// 正式检查更新地址
        /// </summary>
        public static string CheckUpdateApp => "http://appstore.example/checkAllUpdate.php?";

        /// <summary>
        /// 心选应用
        /// </summary>
        public static string EssenceApp => "http://appstore.example/necessarySoft.php?appChannel=pc";


        /// <summary>
        /// 推荐应用
        /// </summary>
        public static string RecommondApp => "http://appstore.example/suite_recommend.php?";

        /// <summary>
        /// 搜索关键字url
        /// </summary>
        public static string SearchKeyWordUrl => "http://appstore.example/search.php";

        /// <summary>
        /// 检查版本升级URL
        /// </summary>
        public static string CheckUpgradePCSuite => "http://appstore.example/updateSuite.php?";


        /// <summary>
        /// 搜索应用商店中关键字URL
        /// </summary>
        public static string SearchAppStoreUrl => " http://mobile-store.example/snsuite/index.php?keywords={0}%E5%BE%AE%E5%8D%9A&route=common%2Fhome%2Fsearch";

        /// <summary>
        /// 意见反馈
        /// </summary>
        public static string SuggestionFeedBackUrl => "http://appstore.example/feedback.php";

        public static string DeviceFeedBackUrl => "http://appstore.example/subDeviceInfo.php";


        /// <summary>
        /// DeviceDriver.DownloadCommonDriver picks the x32 folder only for a URL containing
        /// "bit=32", so that text must stay in the 32-bit URL; every other URL goes to x64.
        /// </summary>
        public static string CommonDriverURL64 => "http://appstore.example/snsuite_supportfile.php?action=getDriver&bit=64";
        public static string CommonDriverURL32 => "http://appstore.example/snsuite_supportfile.php?action=getDriver&bit=32";


        public static string Get_Flash_Uri => "http://appstore.example/snsuite_supportfile.php?action=getFlash";

        public static string PopDeviceInfoListUrl => "http://appstore.example/popDeviceInfoList.php";

        private static string ProcessName = "QualaRix";

        /// <summary>
        /// main directory where all application folder are in; it ends with a separator even
        /// where the host (such as mono-service) gives the folder without one
        /// </summary>
        public static string BaseDirectory = (System.AppDomain.CurrentDomain.BaseDirectory ?? "").TrimEnd('/', '\\') + System.IO.Path.DirectorySeparatorChar;

        /// <summary>
        /// Static initializers run in textual order, so fields built from BaseDirectory or from
        /// this folder must stay declared below them, or they would see null.
        /// </summary>
        public static string BaseProgramDataDirectory = @"C:\Users\Public\Documents\QualaRix\";

        /// <summary>
        /// whether want to show detail auto log
        /// </summary>
        public static readonly bool IsReleaseLog = false;

        /// <summary>
        /// device feedback code
        /// </summary>
        public static readonly string DeviceFeedBackCode = "FEEDBACK_CODE";

        public static string DESKey = "CHANGEME";

        /// <summary>
        /// 获取临时存放下载应用
        /// (文件位置)
        /// </summary>
        public static readonly string BaseUpdateAppDownloadTempDirectoryPath = BaseDirectory + "AppUpdateTempFile\\";
        /// <summary>
        /// 获取下载App 文件位置 
        /// </summary>
        public static readonly string UpdateAppDownFilesTempDirectoryPath = BaseDirectory + "AppFiles\\";


        /// <summary>
        /// Computed once at type initialization; assigning BaseProgramDataDirectory later does not
        /// change it.
        /// </summary>
        public static readonly string AppIconsLocation = BaseProgramDataDirectory+"AppIcons\\";

        /// <summary>
        /// 反馈后台的hashcode
        /// </summary>
        public static readonly string WebPostHashCode = "FEEDBACK_CODE";

        /// <summary>
        /// Download apps if want to download more than one app.
        /// </summary>
        public static string DOAWLOAD_APPS_DIR = "\\DownloadApps";
    }
}
