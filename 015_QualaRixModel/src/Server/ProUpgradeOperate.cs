namespace QualaRix.Model.Server
{
    /// <summary>
    /// 手机端升级操作类
    /// </summary>
    public class ProUpgradeOperate
    {
        /// <summary>
        /// 控制手机端固件是否停止下载；
        /// </summary>
        public bool IsProUpgradeStop { get; set; }

        /// <summary>
        /// 控制手机端固件是否继续下载；
        /// </summary>
        public bool IsProUpgradePlay { get; set; }

    }
}
