namespace QualaRix.Model
{
    public enum AppProcess
    {
        /// <summary>
        /// None is zero, meaning no operation has started on the app.
        /// </summary>
        None, //未开始过

        InstallProcess, //安装过程

        UpgradeProcess, //升级过程

        MoveProcess, //转移过程

        UninstallProcess, //卸载过程

        IngnoreProcess, //忽略过程
        // The app management's names for the processes above.
        WaitingDownload = None,
        Waiting = UpgradeProcess,
        Moving = MoveProcess,
        Uninstalling = UninstallProcess
    }
}
