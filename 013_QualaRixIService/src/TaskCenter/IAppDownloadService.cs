/*
 * Contract for the download and setup task queue: add tasks from an AppDetail or an APK path, then
 * pause, resume, restart, update and delete them. Pending and completed tasks are read back as
 * separate ObservableCollection<DownloadTask> instances. GetUnCompleteTaskCount returns the
 * pending count as an int.
 */
using System.Collections.ObjectModel;
using QualaRix.Model.Client;

namespace QualaRix.IService.TaskCenter
{
    public interface IAppDownloadService
    {
        int GetUnCompleteTaskCount();

        void AddDownloadTask(AppDetail app, bool isNewApp = false);

        void AddSetupTask(string apkpath, TaskSource taskSource);

        void RestartDownloadTask(DownloadTask srcDownloadTask);

        void PauseDownloadTask(DownloadTask downloadTask);

        void ResumeDownloadTask(DownloadTask downloadTask);

        /// <summary>
        /// Both delete calls return bool, while the other task operations return void.
        /// </summary>
        bool DeleteDownloadTask(DownloadTask downloadTask);

        bool DeleteCompleteTask(DownloadTask downloadTask);

        ObservableCollection<DownloadTask> GetDownloadTasks();

        ObservableCollection<DownloadTask> GetCompleteTasks();

        void TaskButtonState(DownloadTask downloadTask);

        void UpdateDownloadTask(DownloadTask downloadTask);
    }
}
