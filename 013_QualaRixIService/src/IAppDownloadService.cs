using System.Collections.Generic;
using QualaRix.Model;

namespace QualaRix.IService
{
    /// <summary>
    /// 下载中心的下载与安装（WinForms 程序）
    /// </summary>
    public interface IAppDownloadService
    {
        IList<AppDetail> GetTaskCenterAll();

        IList<AppDetail> GetTaskCenterComplete(bool isComplete);

        void AddTaskCenter(AppDetail appdetail);

        void LocalAppInstal(string appPath);

        void AppInstall(AppDetail appdetail);

        void DeleteTaskCenter(AppDetail appdetail);

        void AppDownLoadPause(AppDetail appdetail);

        /// <summary>
        /// Percent complete, from the completed and total sizes, both passed as text.
        /// </summary>
        int ProgressPercent(string completeSize, string totalSize);
    }
}
