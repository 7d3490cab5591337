namespace QualaRix.Model.Server
{
    /// <summary>
    /// 固件升级的导航类，用于PC端发命令控制手机
    /// </summary>
    public enum ProUpgradeNavi
    {
        /// <summary>
        /// None is zero, so an unset field means no upgrade command.
        /// </summary>
        None,

        /// <summary>
        /// 固件强制升级
        /// </summary>
        ForceNavi,

        /// <summary>
        /// 固件可选升级
        /// </summary>
        SelectNavi,
        /// <summary>
        /// 服务器请求超时
        /// </summary>
        WebTimeOut,
        // The upgrade service's names for the commands above.
        NoNeedUpgrade = None,
        Upgrade = ForceNavi,
        CanUpgrade = SelectNavi,
        // The program's screens' names for the commands above.
        NoUpgrade = None,
        ForceUpgrade = ForceNavi,
        UpgradeChoose = SelectNavi,
        UpgradeNo = None,
        UpgradeYes = SelectNavi
    }
}
