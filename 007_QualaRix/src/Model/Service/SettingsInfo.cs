namespace QualaRix.Model.Service
{
    /// <summary>
    /// Stored as QualaRix.Model.Service.SettingsInfo.xml, because the file name includes this
    /// namespace.
    /// </summary>
    public class SettingsInfo : IXmlDbObject
    {
        public long SequenceNumber { get; set; }
        public bool IsRom { get; set; }
        /// <summary>
        /// true关闭程序，false最小化
        /// </summary>
        public bool IsCloseApp { get; set; }
        public bool IsStartSelf { get; set; }
        public bool IsRelativeApk { get; set; }
        public string FileSavePath { get; set; }
        public bool IsFirstStart { get; set; }
        public bool IsSideWindows { get; set; }
        public bool StartSideWindows { get; set; }
    }
}
