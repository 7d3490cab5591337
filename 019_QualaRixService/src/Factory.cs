/*
 * Hands out the program's service objects through static properties, one for each service
 * interface. Each getter creates its concrete service the first time it is read and stores it in a
 * private static field. Every later read returns that same object, so all callers in the process
 * share one instance of each service. Nothing is created until a property is read, and nothing
 * here resets or replaces an instance once it exists.
 */
using QualaRix.Service.Base;
using QualaRix.Service.Connect;
using QualaRix.Service.AppManage;
using QualaRix.Service.Settings;
using QualaRix.Service.Search;
using QualaRix.Service.ProUpgrade;

namespace QualaRix.Service
{
    public static class Factory
    {
        #region 手机连接服务
        /// <summary>
        /// 手机连接服务
        /// </summary>
        private static QualaRix.IService.Connect.IConnectService _connectService;
        /// <summary>
        /// 连接服务
        /// </summary>
        public static QualaRix.IService.Connect.IConnectService iConnectService
        {
            get
            {
                // A null field means this service has not been read yet. The first read fills the
                // field, and nothing here sets it back to null.
                if (_connectService == null)
                {
                    _connectService = new ConnectService();
                }
                return _connectService;
            }
        } 
        #endregion

        #region 手机关于设置服务
        /// <summary>
        /// 手机关于设置服务
        /// </summary>
        private static QualaRix.IService.IAboutPhoneService _iAboutPhoneService;
        /// <summary>
        /// 手机关于设置服务
        /// </summary>
        public static QualaRix.IService.IAboutPhoneService iAboutPhoneService
        {
            get
            {
                if (_iAboutPhoneService == null)
                {
                    // Sharing is harmless for AboutPhoneService: it keeps no fields, and each of
                    // its calls queues a fresh background job.
                    _iAboutPhoneService = new AboutPhoneService();
                }
                return _iAboutPhoneService;
            }
        } 
        #endregion

        #region 手机软件管理服务
        /// <summary>
        /// 手机软件管理服务
        /// </summary>
        private static IService.AppManage.IAppManageService _iAppManageService;
        /// <summary>
        /// 手机软件管理服务
        /// </summary>
        public static IService.AppManage.IAppManageService iAppManageService
        {
            get
            {
                if (_iAppManageService == null)
                {
                    _iAppManageService = new AppManageService();
                }
                return _iAppManageService;
            }
        } 
        #endregion

        #region 系统设置服务
        /// <summary>
        /// 系统设置服务
        /// </summary>
        private static QualaRix.IService.ISettingsService _iSettingsService;
        /// <summary>
        /// 系统设置服务
        /// </summary>
        public static QualaRix.IService.ISettingsService iSettingsService
        {
            get
            {
                if (_iSettingsService == null)
                {
                    // Like every getter here, this returns the stored object, so any state a
                    // SettingsService keeps between calls is seen by all callers.
                    _iSettingsService = new SettingsService();
                }
                return _iSettingsService;
            }
        } 
        #endregion

        /// <summary>
        /// 网页搜索
        /// </summary>
        private static QualaRix.IService.Search.ISearchService _iSearchService;

        public static IService.Search.ISearchService iSearchService
        {
            get
            {
                if (_iSearchService == null)
                {
                    _iSearchService = new SearchService();
                }
                // Factory._iSearchService is the same static field as _iSearchService; the class
                // prefix changes nothing.
                return Factory._iSearchService;
            }
        }

        /// <summary>
        /// 任务中心
        /// </summary>
        private static IService.ITaskCenterService _iTaskCenterService;

        public static IService.ITaskCenterService iTaskCenterService
        {
            get 
            {
                if(Factory._iTaskCenterService == null)
                {
                    // The first caller pays the construction cost of TaskCenterService, and later
                    // callers get the stored object.
                    _iTaskCenterService = new TaskCenterService();
                }
                return Factory._iTaskCenterService;
            }
        }

        /// <summary>
        /// 生成AppDownloadService
        /// </summary>
        private static IService.IAppDownloadService _iAppDownloadService;

        public static IService.IAppDownloadService iAppDownloadService
        {
            get 
            {
                if(Factory._iAppDownloadService == null)
                {
                    // Until something reads iAppDownloadService, no AppDownloadService exists, so
                    // its constructor runs at first use rather than at startup.
                    _iAppDownloadService = new AppDownloadService();
                }
                return Factory._iAppDownloadService;
            }
        }

        #region 更新服务
        /// <summary>
        /// 更新服务
        /// </summary>
        private static QualaRix.IService.ProUpgrade.IProUpgradeService _proUpgradeService;
        /// <summary>
        /// 更新服务
        /// </summary>
        public static QualaRix.IService.ProUpgrade.IProUpgradeService iProUpgradeService
        {
            get
            {
                if (_proUpgradeService == null)
                {
                    // ProUpgradeService builds its package path from the download directory
                    // setting when it is constructed. This single instance therefore keeps the
                    // path that was in effect at the first read.
                    _proUpgradeService = new ProUpgradeService();
                }
                return _proUpgradeService;
            }
        } 
        #endregion

        /// <summary>
        /// 生成Register Service
        /// </summary>
        private static QualaRix.IService.IRegisterService _iRegisterService;
        /// <summary>
        /// 注册连接服务
        /// </summary>
        public static IService.IRegisterService iRegisterService
        {
            get 
            {
                if(Factory._iRegisterService == null)
                {
                    // RegisterService keeps its handler table in a static field, so a second
                    // instance would see the same registrations anyway.
                    _iRegisterService = new RegisterService();
                }
                return Factory._iRegisterService;
            }
        }

    }
}
