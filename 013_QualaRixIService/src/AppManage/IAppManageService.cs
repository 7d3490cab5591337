using System.Collections.Generic;
using QualaRix.Common.ADB;
using QualaRix.Model;

namespace QualaRix.IService.AppManage
{
    /// <summary>
    /// 应用管理（WinForms 程序）
    /// </summary>
    public interface IAppManageService
    {
        IList<AppDetail> GetAppList(bool isSysApp);

        IList<AppDetail> GetUpdgradeAppList();

        IList<AppDetail> GetIgnoreAppsAppList();

        InstallMessage MoveApp(AppDetail appDetail);

        bool UninstallApp(AppDetail appDetail);

        bool IgnoreApp(AppDetail appDetail);

        void ReGetAppData();

        AppDetail GetAppByPageName(string pageName);

        /// <summary>
        /// ConnectService runs this on a thread-pool thread after every successful connection, so
        /// it must not need the UI thread.
        /// </summary>
        void RefreshAppDataCache();

        void RemoveUpgradeAppCache(AppDetail appdetail);

        void UpdateAppCache(AppDetail appdetail);

        void RemoveAppCache(AppDetail appdetail);
    }
}
