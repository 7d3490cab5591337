/*
 * Static configuration for the program: service addresses, the main window's size, local folders
 * built from the install directory, upload folders on the phone, temp playback folders and limits.
 * Address entries are expression-bodied properties that return the same literal on each read; most
 * other entries are plain static fields that other code can reassign at run time.
 */
namespace QualaRix.Common
{
    /// <summary>
    /// Addresses and folders of the new-generation parts; the hosts and folders are those of
    /// QualaRix.Model.AppConfig.
    /// </summary>
    public class AppConfig
    {
        /// <summary>
        /// Ends in '?', so a query string can be appended directly.
        /// </summary>
        public static string CheckUpdateApp => "http://appstore.example/checkAllUpdate.php?";

        public static string SearchKeyWordUrl => "http://appstore.example/search.php";

        public static string CheckUpdatePCSuite => "http://appstore.example/updateSuite.php?";

        public static string StatisticalAnalysisUrl => "http://appstore.example/statistics.php";

        /// <summary>
        /// 应用商店首页
        /// </summary>
        public static string AppStoreUrl => "http://mobile-store.example/snsuite/index.php";

        /// <summary>
        /// 应用商店中按关键字搜索，{0} 为关键字
        /// </summary>
        public static string SearchAppStoreUrl => "http://mobile-store.example/snsuite/index.php?keywords={0}&route=common%2Fhome%2Fsearch";

        /// <summary>
        /// 首页“反馈”打开的网页
        /// </summary>
        public static string HomePageFeedbackUrl => "http://appstore.example/feedback.php";

        /// <summary>
        /// 主窗口正常状态下的大小
        /// </summary>
        public static double WindowWidth = 990;

        public static double WindowHeight = 734;

        public static string PopDeviceInfoListUrl => "http://appstore.example/popDeviceInfoList.php";

        /// <summary>
        /// Trims any trailing slashes or backslashes and adds one separator, so the value always
        /// ends in exactly one; a null base directory gives just the separator. Static initializers
        /// run in textual order, so fields built from BaseDirectory must stay below this line or
        /// they read null.
        /// </summary>
        public static string BaseDirectory = (System.AppDomain.CurrentDomain.BaseDirectory ?? "").TrimEnd('/', '\\') + System.IO.Path.DirectorySeparatorChar;

        /// <summary>
        /// An absolute folder, not derived from BaseDirectory.
        /// </summary>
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

        /// <summary>
        /// Phone-side paths are written with forward slashes, and each ends in one.
        /// </summary>
        public static string PicturesUploadPath = "/sdcard/qualaRix/Pictures/";

        public static string MusicUploadPath = "/sdcard/qualaRix/Music/";

        public static string VideoUploadPath = "/sdcard/qualaRix/Movies/";

        /// <summary>
        /// This one sits under a different root from the other upload folders.
        /// </summary>
        public static string EboookUPloadPath = "/sdcard/subook/suite/";

        /// <summary>
        /// 从手机取来播放的视频、音乐的临时位置
        /// </summary>
        public static string TempVideoPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "qualaRix", "Video");

        /// <summary>
        /// Built under the current user's temp folder, so it differs per user; nothing here creates
        /// the folder.
        /// </summary>
        public static string TempMusicPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "qualaRix", "Music");

        /// <summary>
        /// 随程序发布的手机助手安装包及其版本号；手机上的助手低于此版本时更新
        /// </summary>
        public static string SuiteApkPath = System.IO.Path.Combine(BaseDirectory, "ScreenShot", "SNSuite.apk");

        /// <summary>
        /// An integer version code, so the comparison is numeric: a phone helper at 2 is below 3,
        /// one at 3 is not.
        /// </summary>
        public static int SuiteVersionCode = 3;

        /// <summary>
        /// 同时下载的任务数
        /// </summary>
        public static int LimitDownloadTasks = 3;

        /// <summary>
        /// 应用图标、下载应用所在目录（接在 BaseProgramDataDirectory 之后）
        /// </summary>
        public static string APPS_ICON_DIR = "AppIcons";

        public static string DOAWLOAD_APPS_DIR = "\\DownloadApps";

        /// <summary>
        /// 没有图标的应用所用的图标
        /// </summary>
        public static string NO_ICON_LOCATION = BaseDirectory + "QualaRix.png";
    }
}
