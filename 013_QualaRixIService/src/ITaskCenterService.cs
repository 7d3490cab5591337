using QualaRix.Model;

namespace QualaRix.IService
{
    /// <summary>
    /// 下载中心的任务缓存（WinForms 程序）
    /// </summary>
    public interface ITaskCenterService
    {
        /// <summary>
        /// Entries are looked up by app name, so each name holds one task.
        /// </summary>
        void AddTaskCenterCache(AppDetail appdetail);

        void RemoveTaskCenterCache(string appname);

        void RemoveTaskCenterCacheClear(string appname);

        AppDetail GetTaskCenterCache(string appname);

        AppDetail GetTaskCenterIgnorDelete(string appname);
    }
}
