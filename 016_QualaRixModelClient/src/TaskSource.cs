namespace QualaRix.Model.Client
{
    /// <summary>
    /// ADD is 0, so a task whose source was never set reads as ADD.
    /// </summary>
    public enum TaskSource
    {
       /// <summary>
       /// 添加
       /// </summary>
        ADD = 0,

        /// <summary>
        /// 更新
        /// </summary>
        UPDATE,

        /// <summary>
        /// 导入
        /// </summary>
        IMPORT,

        /// <summary>
        /// 双击应用商店图标
        /// </summary>
        DOUBLECLICK,

        /// <summary>
        /// 指尖阅读
        /// </summary>
        WEB,
        /// <summary>
        /// 通知栏安装
        /// </summary>
        NotificationApp,
        /// <summary>
        /// 手机端下载
        /// </summary>
        MobileDownload,
        /// <summary>
        /// 添加安装包
        /// </summary>
        AddSetupApp,
        // The download service's and the modules' names for the sources above.
        NewApp = ADD,
        OldApp = UPDATE,
        Upgrade = UPDATE,
        LocalManual = IMPORT,
        LocalApp = IMPORT,
        Web = WEB
    }
}
