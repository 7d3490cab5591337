using System;

namespace QualaRix.IService.TaskCenter
{
    /// <summary>
    /// 下载器：按任务下载、暂停、删除
    /// </summary>
    public interface IDownloadService
    {
        /// <summary>
        /// id names the task later paused or deleted; the callbacks report progress, speed, size,
        /// completion and the total size.
        /// </summary>
        void StartDownload(string id, string downloadUri, string localFileFullPath, Action<double> DownloadProgressChanged,
            Action DownloadCompleted, Action<string> DownloadSpeedChangedEvent, Action<string> DownloadSizeChangedEvent, Action<long> GetAppSizeEvent);

        void PauseDownload(string id, string localFileFullPath);

        void DeleteDownload(string id, string localFileFullPath);
    }
}
