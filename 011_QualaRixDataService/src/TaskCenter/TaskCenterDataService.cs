/*
 * Keeps two shared lists of download tasks, unfinished and finished, held on the AppContext
 * instance resolved through ServiceLocator. Each method takes one static lock and creates the
 * relevant list if it is still null. It then inserts at the front, removes, or copies the list
 * out. Failures are logged and swallowed, so callers learn of them only through a false result or
 * an empty or partial copy.
 */
using CommonServiceLocator;
using QualaRix.Common;
using QualaRix.Common.Tools;
using QualaRix.IDataService.TaskCenter;
using QualaRix.Model.Client;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace QualaRix.DataService.TaskCenter
{
    public class TaskCenterDataService : ITaskCenterDataService
    {
        /// <summary>
        /// Static, so one lock covers every instance of this class and both lists, and add, delete
        /// and get calls made through this class never overlap.
        /// </summary>
        private static object dataLock = new object();

        /// <summary>
        /// Adds a task to the front of the unfinished list, returning true only when the insert
        /// finished without an exception.
        /// </summary>
        public bool AddUnCompleteTask(DownloadTask downloadTask)
        {
            bool result = false;
            lock (dataLock)
            {
                try
                {
                    // Lazily creates the list so the first call after startup does not fail on
                    // null; every method here repeats this check for its list.
                    if (ServiceLocator.Current.GetInstance<AppContext>().UnCompleteTaskList == null)
                    {
                        ServiceLocator.Current.GetInstance<AppContext>().UnCompleteTaskList = new ObservableCollection<DownloadTask>();
                    }
                    // Index 0 keeps the newest first: adding A then B gives [B, A].
                    ServiceLocator.Current.GetInstance<AppContext>().UnCompleteTaskList.Insert(0, downloadTask);
                    result = true;
                }
                catch (Exception ex)
                {
                    LoggingHelper.Error("新增正在进行任务数据失败", ex, true);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the collection's Remove result, which is false when no element equals the task,
        /// and also false when an exception was logged.
        /// </summary>
        public bool DeleteUnCompleteTask(DownloadTask downloadTask)
        {
            bool result = false;
            lock (dataLock)
            {
                try
                {
                    if (ServiceLocator.Current.GetInstance<AppContext>().UnCompleteTaskList == null)
                    {
                        ServiceLocator.Current.GetInstance<AppContext>().UnCompleteTaskList = new ObservableCollection<DownloadTask>();
                    }
                    result = ServiceLocator.Current.GetInstance<AppContext>().UnCompleteTaskList.Remove(downloadTask);
                }
                catch (Exception ex)
                {
                    LoggingHelper.Error("删除正在进行任务数据失败", ex, true);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns a new collection holding the unfinished tasks in list order, so adding to or
        /// removing from it leaves the shared list unchanged; copying under the lock keeps a
        /// concurrent add or delete from altering the list mid-loop.
        /// </summary>
        public ObservableCollection<DownloadTask> GetUnCompleteTask()
        {
            ObservableCollection<DownloadTask> result = new ObservableCollection<DownloadTask>();
            lock (dataLock)
            {
                try
                {
                    if (ServiceLocator.Current.GetInstance<AppContext>().UnCompleteTaskList == null)
                    {
                        ServiceLocator.Current.GetInstance<AppContext>().UnCompleteTaskList = new ObservableCollection<DownloadTask>();
                    }
                    // If an exception occurs while copying, the returned collection keeps the
                    // tasks copied so far.
                    foreach (DownloadTask task in ServiceLocator.Current.GetInstance<AppContext>().UnCompleteTaskList)
                    {
                        result.Add(task);
                    }
                }
                catch (Exception ex)
                {
                    LoggingHelper.Error("获取正在进行任务数据失败", ex, true);
                }
            }
            return result;
        }

        /// <summary>
        /// Works like AddUnCompleteTask but on the finished list, also newest first.
        /// </summary>
        public bool AddCompleteTask(DownloadTask downloadTask)
        {
            bool result = false;
            lock (dataLock)
            {
                try
                {
                    if (ServiceLocator.Current.GetInstance<AppContext>().CompleteTaskList == null)
                    {
                        ServiceLocator.Current.GetInstance<AppContext>().CompleteTaskList = new ObservableCollection<DownloadTask>();
                    }
                    ServiceLocator.Current.GetInstance<AppContext>().CompleteTaskList.Insert(0, downloadTask);
                    result = true;
                }
                catch (Exception ex)
                {
                    LoggingHelper.Error("新增已完成任务数据失败", ex, true);
                }
            }
            return result;
        }

        /// <summary>
        /// Removes from the finished list, with false when the task is absent or on a logged error.
        /// </summary>
        public bool DeleteCompleteTask(DownloadTask downloadTask)
        {
            bool result = false;
            lock (dataLock)
            {
                try
                {
                    if (ServiceLocator.Current.GetInstance<AppContext>().CompleteTaskList == null)
                    {
                        ServiceLocator.Current.GetInstance<AppContext>().CompleteTaskList = new ObservableCollection<DownloadTask>();
                    }
                    result = ServiceLocator.Current.GetInstance<AppContext>().CompleteTaskList.Remove(downloadTask);
                }
                catch (Exception ex)
                {
                    LoggingHelper.Error("删除已完成任务数据失败", ex, true);
                }
            }
            return result;
        }

        /// <summary>
        /// Copies the finished list the same way GetUnCompleteTask copies the unfinished one.
        /// </summary>
        public ObservableCollection<DownloadTask> GetCompleteTask()
        {
            ObservableCollection<DownloadTask> result = new ObservableCollection<DownloadTask>();
            lock (dataLock)
            {
                try
                {
                    if (ServiceLocator.Current.GetInstance<AppContext>().CompleteTaskList == null)
                    {
                        ServiceLocator.Current.GetInstance<AppContext>().CompleteTaskList = new ObservableCollection<DownloadTask>();
                    }
                    foreach (DownloadTask task in ServiceLocator.Current.GetInstance<AppContext>().CompleteTaskList)
                    {
                        result.Add(task);
                    }
                }
                catch (Exception ex)
                {
                    LoggingHelper.Error("获取正在进行任务数据失败", ex, true);
                }
            }
            return result;
        }
    }
}
