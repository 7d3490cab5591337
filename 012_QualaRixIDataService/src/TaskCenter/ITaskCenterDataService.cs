using System.Collections.ObjectModel;
using QualaRix.Model.Client;

namespace QualaRix.IDataService.TaskCenter
{
    /// <summary>
    /// Download tasks live in two lists, unfinished and finished; Add and Delete report success as
    /// bool.
    /// </summary>
    public interface ITaskCenterDataService
    {
        bool AddUnCompleteTask(DownloadTask downloadTask);

        bool DeleteUnCompleteTask(DownloadTask downloadTask);

        ObservableCollection<DownloadTask> GetUnCompleteTask();

        bool AddCompleteTask(DownloadTask downloadTask);

        bool DeleteCompleteTask(DownloadTask downloadTask);

        ObservableCollection<DownloadTask> GetCompleteTask();
    }
}
