/*
 * Builds the HTML body of the program upgrade dialog from two values read from DataCache. The
 * upgrade information supplies the version text, and the download progress supplies the bar width,
 * size, speed and percent. A missing entry is replaced by a default, so the form still renders
 * before anything is cached. MasterResult calls LiElement on every read, so the output reflects
 * the cache at that moment.
 */
using System.Linq;
using System.Text;
using QualaRix.Model.Server;

namespace QualaRix.Model.MasterControl
{
    /// <summary>
    /// HTML生成页面
    /// </summary>
    public class ProUpgradeInfoMasterForm
    {
        public static string MasterResult
        {
            get { return LiElement(); }
            
        }

        private static string LiElement()
        {
            // GetCache returns null when nothing is stored under UpgradeInfo. In that case a
            // placeholder with version 1.0.0 is used.
            WebUpgradeInfo result = DataCache<WebUpgradeInfo>.GetCache(DataCacheKey.UpgradeInfo);
            if (result == null)
            {
                result = new WebUpgradeInfo() { newVersion = "1.0.0" };
            }
            // Progress follows the same pattern. The default sets every field to zero, which
            // renders a 0% bar, 0M/0M, 0KB/S and 0%.
            ProUpgradeProcess process = DataCache<ProUpgradeProcess>.GetCache(DataCacheKey.ProUpgradeProcessInfo);

            //为测试客户机而设的
            if (process == null)
            {
                process = new ProUpgradeProcess()
                {
                    DownloadPercent = 0,
                    DownloadSize = "0",
                    DownloadSpeed = "0",
                    DownloadTotalSize = "0"
                };
            }

            StringBuilder html = new StringBuilder();
            html.Append("<div class=\"btn-set\">");
            html.AppendFormat("<p  id=\"proVersion\" class=\"btn-info\">示例手机助手V{0}</p>", result.newVersion);
            html.Append("<div class=\"schedule\">");
            html.Append("<div class=\"schedulebar vm posr\">");
            html.Append("<div style=\"margin-top:2px;\" class=\"f\">");

            html.AppendFormat("<div style=\"width: 282px;height:9px;background:#e5e9ea;margin-top:5px;border:1px solid #d6d8d7;\">");
            // DownloadPercent becomes the CSS width of the inner bar, so 45 gives width: 45% of
            // the 282px track. The same value is repeated as text in downloadPercentNum.
            html.AppendFormat("<div id=\"downloadPercent\" style=\"width: {0}%;height:9px; background:#8ad1a7;\"></div>", process.DownloadPercent);
            html.Append("</div>");
            html.Append("<div><a id=\"proUpgradePlay\" href=\"#\" class=\"pause ib vm on\"> </a></div>");
            html.Append("<div><a id=\"proUpgradeStop\" href=\"#\" class=\"shut ib vm on\"> </a></div>");

            html.Append("</div>");
            html.Append("<div style=\"padding-top:-20px;\">");
            html.Append("<span class=\"state posa behavior\" style=\"width:60px;\"> 下载中</span>");
            html.AppendFormat("<span id=\"downloadSize\" class=\"size posa\" style=\"width:120px;\">{0}M/{1}M</span>", process.DownloadSize, process.DownloadTotalSize);
            html.AppendFormat("<span id=\"downloadSpeed\" class=\"speed posa\" style=\"width:65px;text-align:right;right:52px;\">{0}KB/S</span>", process.DownloadSpeed);
            html.AppendFormat("<span id=\"downloadPercentNum\" class=\"percent posa\" style=\"text-align:right;padding-top:4px;right:52px;\">{0}%</span>", process.DownloadPercent);
            html.Append("</div>");

            html.Append("</div>");
            html.Append("</div>");
            html.Append("</div>");
            return html.ToString();
        }
    }
}
