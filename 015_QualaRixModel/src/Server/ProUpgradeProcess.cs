/*
 * Firmware download progress: sizes and speed stay as text, while the percent may be null.
 */
namespace QualaRix.Model.Server
{
    /// <summary>
    /// 手机端固件升级下载进度信息
    /// </summary>
    public class ProUpgradeProcess
    {
        public string DownloadTotalSize { get; set; }

        public string DownloadSize { get; set; }

        public double? DownloadPercent { get; set; }

        public string DownloadSpeed { get; set; }

    }
}
