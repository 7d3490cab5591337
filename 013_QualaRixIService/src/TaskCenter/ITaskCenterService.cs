/*
 * Contract with a single call that shows the download directory.
 */
namespace QualaRix.IService.TaskCenter
{
    public interface ITaskCenterService
    {
        void ShowDownLoadDir();
    }
}
