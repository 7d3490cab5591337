/*
 * Download lifecycle states, from Running to Completed, numbered 0 to 4.
 */
namespace QualaRix.Model.Client
{
    public enum DownloadStatusEnum
    {
        Running = 0,
        Paused = 1,
        Canceled = 2,
        ErrroOccured = 3,
        Completed = 4
    }
}
