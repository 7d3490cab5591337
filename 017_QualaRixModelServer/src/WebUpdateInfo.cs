using Microsoft.Practices.Prism.ViewModel;

namespace QualaRix.Model.Server
{
    /// <summary>
    /// CanUpdate is kept apart from isUpgrade, which marks forced updates with "1".
    /// </summary>
    public class WebUpdateInfo : BaseModel
    {
        /// <summary>
        /// 是否需要更新
        /// </summary>
        public bool CanUpdate { get; set; }

        /// <summary>
        /// 更新描述
        /// </summary>
        public string upgradeDesc { get; set; }

        /// <summary>
        /// 是否升级,1表示强制升级，0表示否
        /// </summary>
        public string isUpgrade { get; set; }

        /// <summary>
        /// 新版本号
        /// </summary>
        public string newVersion { get; set; }

        /// <summary>
        /// 全量更新包下载地址
        /// </summary>
        public string fullPkgURL { get; set; }

        /// <summary>
        /// 增量更新包下载地址
        /// </summary>
        public string incrementPkgURL { get; set; }

        /// <summary>
        /// 内部版本号
        /// </summary>
        public string innerVersion { get; set; }
    }
}
