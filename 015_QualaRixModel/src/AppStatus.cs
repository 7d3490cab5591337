using System.ComponentModel;
namespace QualaRix.Model
{
    /// <summary>
    /// Descriptions hold the display text. Members run from download through install, with Delete
    /// last.
    /// </summary>
    public enum AppStatus
    {
        [Description("等待下载")]
        WaitDownload,//等待下载
        [Description("下载中")]
        Downloading,//下载中
        [Description("暂停下载")]
        PauseDownload,//暂停下载
        [Description("下载失败")]
        DownloadFailed,//下载失败
        [Description("等待安装")]
        WaitInstall,//等待安装
        [Description("正在安装")]
        Installing,//正在安装
        [Description("安装失败")]
        InstallFailed,//安装失败
        [Description("安装成功")]
        Complete,//安装成功
        [Description("任务删除")]
        Delete,//任务删除
        [Description("重新下载")]
        Reload,//下载已中断，需重新下载
        // The download centre's names for the states above.
        等待下载 = WaitDownload,
        下载中 = Downloading,
        下载暂停 = PauseDownload,
        下载失败 = DownloadFailed,
        下载完成 = WaitInstall,
        正在安装 = Installing,
        安装失败 = InstallFailed,
        已完成 = Complete,
        已删除 = Delete,
        // The program's screens' names for the states above.
        DownWait = WaitDownload,
        Waiting = WaitDownload,
        Down = Downloading,
        Downing = Downloading,
        WillExist = Downloading,
        Pause = PauseDownload,
        DownFail = DownloadFailed,
        DownloadSuccess = WaitInstall,
        Install = Complete,
        InstallSuccess = Complete,
        Finished = Complete,
        Failed = InstallFailed,
        Move = Delete
    }
}
