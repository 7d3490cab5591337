namespace QualaRix.IService.TaskCenter
{
    /// <summary>
    /// Reports how many download tasks are not yet complete.
    /// </summary>
    public interface IAppDownloadService
    {
        int GetUnCompleteTaskCount();
    }
}
