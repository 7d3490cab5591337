using QualaRix.Model.Extension;

namespace QualaRix.Model.Service
{
    /// <summary>
    /// User settings stored as an XML data object. Every bool defaults to false and FileSavePath to
    /// null until assigned, so a new instance reports IsFirstStart as false.
    /// </summary>
    public class SettingsInfo : IXmlDbObject
    {
        /// <summary>
        /// 序列号
        /// </summary>
        public long SequenceNumber
        {
            get;
            set;
        }

        /// <summary>
        /// 是否显示固件
        /// </summary>
        public bool IsRom { set; get; }

        /// <summary>
        /// 是否关闭后退出
        /// </summary>
        public bool IsCloseApp { get; set; }

        /// <summary>
        /// 是否开机自启动
        /// </summary>
        public bool IsStartSelf { set; get; }

        /// <summary>
        /// 是否自动关联应用后才允许打开
        /// </summary>
        public bool IsRelativeApk { set; get; }

        /// <summary>
        /// 文件保存路径
        /// </summary>
        public string FileSavePath { set; get; }

        /// <summary>
        /// 是否首次启动
        /// </summary>
        public bool IsFirstStart { get; set; }

        /// <summary>
        /// 是否具有侧边拦
        /// </summary>
        public bool IsSideWindows { get; set; }

        /// <summary>
        /// 是否自动启动侧边拦
        /// </summary>
        public bool StartSideWindows { get; set; }

    }
}
