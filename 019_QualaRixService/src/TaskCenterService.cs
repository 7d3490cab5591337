/*
 * Keeps two caches: app task records keyed by app name, and string markers for download threads
 * keyed by a caller key plus app name, each guarded by its own static lock. Removing a record has
 * two stages. RemoveTaskCenterCache only flags it as Delete, which hides it from
 * GetTaskCenterCache. RemoveTaskCenterCacheClear drops it from the cache entirely. Each add also
 * raises the registered TaskCenter change event with the app name.
 */
using QualaRix.IService;
using QualaRix.Model;
using QualaRix.Model.Extension;
using QualaRix.Model.Service;

namespace QualaRix.Service
{
    /// <summary>
    /// 任务操作
    /// </summary>
    public class TaskCenterService : ITaskCenterService
    {
        /// <summary>
        /// Guards the TaskCenter record cache for all instances, since the lock is static.
        /// </summary>
        private static readonly object _lockTaskCenterCache = new object();
        /// <summary>
        /// Guards the TaskConsole thread-marker cache, separately from the record lock.
        /// </summary>
        private static readonly object _lockThreadProcCache = new object();

        private IRegisterService iRegisterService = Factory.iRegisterService;

        /// <summary>
        /// One instance is shared by all service objects and reused for every event, with its
        /// EventArgsString overwritten on each add.
        /// </summary>
        private static EventArgsInfo argsInfo;

        /// <summary>
        /// 添加任务缓存
        /// </summary>
        public void AddTaskCenterCache(AppDetail appdetail)
        {
            lock (_lockTaskCenterCache)
            {
                AppDetail app = DataCollectionCache<AppDetail>.GetCollectionCache(DataCacheKey.TaskCenter, ((ServerAppDetail)appdetail).AppName);
                // A record flagged Delete is not overwritten. If "A" is flagged, adding "A" again
                // leaves the flagged record, so GetTaskCenterCache("A") stays null until
                // RemoveTaskCenterCacheClear removes it.
                if (app == null || app.AppStatus != AppStatus.Delete)
                {
                    DataCollectionCache<AppDetail>.AddCollectionCache(DataCacheKey.TaskCenter, appdetail, ((ServerAppDetail)appdetail).AppName);
                }
            }
            // The TaskCenter event is raised outside the lock and fires even when the add above
            // was skipped.
            var handler = iRegisterService.ChangedEventContainer(RegisterType.TaskCenter);
            if (handler != null)
            {
                if (argsInfo == null)
                {
                    argsInfo = new EventArgsInfo();
                }
                argsInfo.EventArgsString = ((ServerAppDetail)appdetail).AppName;
                handler(argsInfo);
            }
        }

        /// <summary>
        /// 移除任务缓存
        /// </summary>
        public void RemoveTaskCenterCache(string appname)
        {
            lock (_lockTaskCenterCache)
            {
                // Goes through GetTaskCenter, so a missing or already-flagged name is a no-op.
                AppDetail app = GetTaskCenter(appname);
                if (app != null)
                {
                    app.AppStatus = AppStatus.Delete;
                }
            }
        }

        /// <summary>
        /// 移除任务缓存
        /// </summary>
        public void RemoveTaskCenterCacheClear(string appname)
        {
            lock (_lockTaskCenterCache)
            {
                // Looks up Delete-flagged records as well, so both live and flagged entries get
                // removed.
                AppDetail app = GetTaskCenterIgnorDelete(appname);
                if (app != null)
                {
                    DataCollectionCache<AppDetail>.RemoveCollectionCache(DataCacheKey.TaskCenter, appname);
                }
            }
        }

        /// <summary>
        /// 获得缓存任务
        /// </summary>
        public AppDetail GetTaskCenterCache(string appname)
        {
            lock (_lockTaskCenterCache)
            {
                return GetTaskCenter(appname);
            }
        }

        /// <summary>
        /// 获得缓存任务
        /// </summary>
        private AppDetail GetTaskCenter(string appname)
        {
            // Callers outside this class must hold _lockTaskCenterCache, because this method takes
            // no lock.
            AppDetail app = DataCollectionCache<AppDetail>.GetCollectionCache(DataCacheKey.TaskCenter, appname);
            // A Delete-flagged record is reported as absent.
            if (app == null || app.AppStatus == AppStatus.Delete)
            {
                return null;
            }
            return app;
        }

        /// <summary>
        /// 获得缓存任务
        /// </summary>
        public AppDetail GetTaskCenterIgnorDelete(string appname)
        {
            // Takes no lock and returns the record whatever its status.
            AppDetail app = DataCollectionCache<AppDetail>.GetCollectionCache(DataCacheKey.TaskCenter, appname);
            if (app == null)
            {
                return null;
            }
            return app;
        }

        /// <summary>
        /// 添加下载线程缓存
        /// </summary>
        public void AddThreadProcCache(string key, AppDetail appdetail)
        {
            lock (_lockThreadProcCache)
            {
                // The app name is stored as the value, and the entry id is the key, an underscore
                // and the app name, so key "t1" with app "A" gives "t1_A".
                DataCollectionCache<string>.AddCollectionCache(DataCacheKey.TaskConsole, ((ServerAppDetail)appdetail).AppName, key + "_" + ((ServerAppDetail)appdetail).AppName);
            }
        }

        /// <summary>
        /// 移除下载线程缓存
        /// </summary>
        public void RemoveThreadProcCache(string key, string appname)
        {
            lock (_lockThreadProcCache)
            {
                // Must build the same id as AddThreadProcCache, or the marker will not be found.
                DataCollectionCache<string>.RemoveCollectionCache(DataCacheKey.TaskConsole, key + "_" + appname);
            }
        }

        /// <summary>
        /// 获得下载线程缓存
        /// </summary>
        public bool GetThreadProcCache(string key, string appname)
        {
            lock (_lockThreadProcCache)
            {
                string threadconsole = DataCollectionCache<string>.GetCollectionCache(DataCacheKey.TaskConsole, key + "_" + appname);
                // Returns true when no marker, or an empty one, is stored for this key and name,
                // and false when one exists.
                if (string.IsNullOrEmpty(threadconsole))
                {
                    return true;
                }
                return false;
            }
        }
    }
}
