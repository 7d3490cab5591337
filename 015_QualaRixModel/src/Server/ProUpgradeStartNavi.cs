namespace QualaRix.Model.Server
{
    /// <summary>
    /// 用于控制固件升级启动操作导航的枚举
    /// </summary>
    public enum ProUpgradeStartNavi
    {
        /// <summary>
        /// None is zero, the value an unassigned field holds.
        /// </summary>
        None,//无动作

        DownloadSuccess,//固件已经下载完成，此时显示按“重试”按钮

        ProFinish,//完成固件升级

        CloseDialog,//关闭连接对话框界面；

         ShowConnectView,//显示连接对话框界面
        DownloadFilesError,//没有可下载的升级信息
        UpdateingForceLowVerson,//强制升级的升级包下载失败
        UpdateingStart,//升级包下载失败，程序正在退出
        // The upgrade service's names for the steps above.
        UpdateingLowVerson = DownloadSuccess,
        NotUpdate = ShowConnectView,
        // The program's screens' names for the steps above.
        StartDown = DownloadSuccess,
        ExistFile = DownloadSuccess,
        Success = ProFinish,
        Fail = ShowConnectView,
        Cancel = UpdateingForceLowVerson,
        ConnectServerFail = DownloadFilesError
    }
}
