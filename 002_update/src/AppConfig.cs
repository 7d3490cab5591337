/*
 * Holds the program's fixed settings as static members: addresses of web endpoints, shared codes
 * and keys, and local directory paths. Each address getter returns a string literal, so every call
 * gives the same value and nothing is fetched or cached. The directory paths are built once during
 * static initialization, either from the executable's base directory or from a fixed public
 * documents folder. Several members are plain public static fields rather than readonly, so any
 * code can change them after startup.
 */
using System;
using update;

namespace update
{
    public class AppConfig
    {
        /// <summary>
        /// 检查SN套件的最新版本
        /// </summary>
        public static string CheckUpdateApp
        {
            get
            {
                // The address ends with a question mark, so a query string can be appended to it
                // directly.
                string URl = "http://appjson.example/checkAllUpdate.php?";
                return URl;
            }
        }

        /// <summary>
        /// 获取依赖软件的Url地址
        /// </summary>
        public static string EssenceApp
        {
            get
            {
                // The channel parameter is already part of this address, so callers need not add
                // it.
                string URl = "http://appjson.example/necessarySoft.php?appChannel=pc";
                return URl;
            }
        }

        /// <summary>
        /// 获取推荐软件的Url地址
        /// </summary>
        public static string RecommondApp
        {
            get
            {
                // Ends with a question mark, like the other query endpoints, so parameters can be
                // appended as they are.
                string URl = "http://appjson.example/suite_recommend.php?";
                return URl;
            }
        }


        //搜索数据的URL地址
        public static string SearchKeyWordUrl
        {
            get
            {
                string URl = "http://appjson.example/search.php";
                return URl;
            }
        }

        //PC SN套件的检查更新
        public static string CheckUpgradePCSuite
        {
            get
            {
                // Returned unchanged; any query parameters are appended by whoever uses the
                // address.
                string Url = "http://appjson.example/updateSuite.php?";
                
                return Url;
            }
        }

        public static String SearchAppStoreUrl
        {
            get {
                return @" http://mapp.example/snsuite/index.php?keywords=%E5%BE%AE%E5%8D%9A&route=common%2Fhome%2Fsearch"; ;
            }
        }

        /// <summary>
        /// 意见反馈的URL
        /// </summary>
        public static String SuggestionFeedBackUrl
        {
            get {
                return @"http://appjson.example/feedback.php"; ;
            }
        }

        /// <summary>
        /// 获取进程的名
        /// </summary>
        private static string ProcessName = "QualaRix";

        /// <summary>
        /// If the base directory were null, this becomes empty and the paths built from it below
        /// would turn into relative paths such as AppUpdateTempFile\.
        /// </summary>
        public static string BaseDirectory = AppDomain.CurrentDomain.BaseDirectory??"";
        //基本的应用路径
        public static string BaseProgramDataDirectory = @"C:\Users\Public\Documents\QualaRix\";

        /// <summary>
        /// 是否是发布版本的,默认为false
        /// </summary>
        public static readonly bool IsReleaseLog = false;

        /// <summary>
        /// 设备反馈共钥
        /// </summary>
        public static readonly string DeviceFeedBackCode = "DEVICE_FEEDBACK_CODE_PLACEHOLDER";
        /// <summary>
        /// 设备反馈的URL
        /// </summary>
        public static String DeviceFeedBackUrl
        {
            get
            {
                return @"http://appjson.example/subDeviceInfo.php"; ;
            }
        }

        /// <summary>
        /// DES 加密密钥
        /// </summary>
        public static string DESKey = "DES_KEY_PLACEHOLDER";

        /// <summary>
        /// Static initializers run in textual order, so BaseDirectory above is already set here.
        /// The concatenation relies on BaseDirectory ending in a separator. Later changes to
        /// BaseDirectory do not update this readonly value.
        /// </summary>
        public static readonly string BaseUpdateAppDownloadTempDirectoryPath = BaseDirectory + @"AppUpdateTempFile\";

        /// <summary>
        /// Built the same way as the update temp path, so it sits beside it under the base
        /// directory, for example BaseDirectory + AppFiles\.
        /// </summary>
        public static readonly string UpdateAppDownFilesTempDirectoryPath = BaseDirectory + @"AppFiles\";
        /// <summary>
        /// For example: C:\Users\Public\Documents\QualaRix\AppIcons\
        /// </summary>
        public static readonly string AppIconsLocation = AppConfig.BaseProgramDataDirectory + @"AppIcons\";

        /// <summary>
        /// WEB提交的Hash 共钥
        /// </summary>
        public static readonly string WebPostHashCode = "WEB_POST_HASH_CODE_PLACEHOLDER";

        /// <summary>
        /// 注入common驱动包依赖URL
        /// </summary>
        public static string CommonDriverURL64 {
            get {
                var Url = @"http://appjsonsit.example/snsuite_supportfile.php?action=getDriver&bit=64";
                // This second assignment replaces the first, so the getter returns the
                // appjson.example address.
                Url = "http://appjson.example/snsuite_supportfile.php?action=getDriver&bit=64";
                return Url;
            }
        }

        /// <summary>
        /// 注入common驱动包依赖URL
        /// </summary>
        public static string CommonDriverURL32
        {
            get {
                var  Url = @"http://appjsonsit.example/snsuite_supportfile.php?action=getDriver&bit=32";
                // As in the 64-bit getter, only this second assignment's value is returned.
                Url = "http://appjson.example/snsuite_supportfile.php?action=getDriver&bit=32";
                return Url;
            }
        }

        /// <summary>
        /// 获取Flash组件的地址
        /// </summary>
        public static string Get_Flash_Uri {
            get {
                var url = @"http://appjson.example/snsuite_supportfile.php?action=getFlash";
                // Both assignments hold the same text, so the result is that literal.
                url = "http://appjson.example/snsuite_supportfile.php?action=getFlash";
                return url;
            }
        }

        public static string PopDeviceInfoListUrl {
            get
            {
                return "http://appjson.example/popDeviceInfoList.php";
            }
        }

        /// <summary>
        /// Begins with a backslash, so it joins a base path that has no trailing separator.
        /// </summary>
        public static string DOAWLOAD_APPS_DIR = @"\DownloadApps";
    }
}
