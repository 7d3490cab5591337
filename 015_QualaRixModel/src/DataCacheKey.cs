namespace QualaRix.Model
{
    /// <summary>
    /// Keys for shared cached values. Each numeric value follows position, so inserting a member
    /// shifts every later one.
    /// </summary>
    public enum DataCacheKey
    {
        CurrentFormName,
        LastForm,
        ServerAboutPhone,
        BaseInfo,
        SuiteApkInfo,
        DialogControl,
        SearchControl, 
        DialogBase,
        TaskCenterInfo,
        TaskCenterBegionOrEnd,
        ProgressBarGif,
        MaskForm,
        MyApps,
        SysApps,
        AppIcon,
        AppPage,
        CanUpgradeApps,
        isConnected,
        isConnecting,
        UpgradeInfo,
        ProUpgradeProcessInfo,
        SettingInfo,
        IsScreenShot,
        Feedback,
        DeviceCode,
        ConnectFeedback,
        ProUpgradeOperate,
        AppProcess,
        ThreadPools,
        RefeashShot,
        MainForm,
        SystemAppList,
        OtherAppList,
        IsDowning,
        ExitApplication,
        // Other names of the keys above, as the parts name them.
        ServerPhoneMemory = BaseInfo,
        ServerSuiteApkInfo = SuiteApkInfo,
        PhoneInformation = ServerAboutPhone,
        DeviceIsConnected = isConnected,
        UpdateAppList = CanUpgradeApps,
        TaskCenter = TaskCenterInfo,
        TaskConsole = ThreadPools,
        UpgradeWebInfo = UpgradeInfo,
        UpgradeProProcess = ProUpgradeProcessInfo,
        UpgradeProOperate = ProUpgradeOperate,
        SetingInfo = SettingInfo
    }
}
