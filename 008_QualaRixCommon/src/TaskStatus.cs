using System.ComponentModel;

namespace QualaRix.Common
{
    /// <summary>
    /// State of a download and install task. The names the task-center view uses stand as aliases
    /// of the service's names.
    /// </summary>
    public enum TaskStatus
    {
        [Description("准备安装")]
        Prepare,
        [Description("等待中")]
        Waiting,
        [Description("下载中")]
        Downloading,
        [Description("已暂停")]
        Paused,
        [Description("失败")]
        Error,
        [Description("安装中")]
        Setuping,
        [Description("已安装")]
        Installed,
        [Description("下载完成")]
        Complete,
        [Description("未知")]
        Unknow,
        Download = Downloading,
        Pausing = Paused,
        LinkBroken = Error,
        Completed = Installed
    }
}
