/*
 * Task-center actions: the first four values have aliases, and ScrollUp and ScrollDown take 5 and
 * 6, after FileToPhone's 4.
 */
namespace QualaRix.Model.Client.DefineEventArgs
{
   public enum TaskCenterWorkType
    {
        UPDATE = 0,
        ADD = 1,
        DEL = 2,
        REMOVE = 3,
        Update = UPDATE,
        Add = ADD,
        Delete = DEL,
        Remove = REMOVE,
        DeleteTask = DEL,
        DownLoadApp = ADD,
        UpdateApp = UPDATE,
        FileToPhone = 4,
        ScrollUp,
        ScrollDown
    }
}
