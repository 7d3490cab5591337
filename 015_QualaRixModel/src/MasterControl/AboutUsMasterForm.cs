/*
 * Builds the HTML body of the about dialog: a logo image, a version line and a rights line, all
 * with fixed inline styles.
 */
using System.Linq;
using System.Text;

namespace QualaRix.Model.MasterControl
{
    public class AboutUsMasterForm
    {
        /// <summary>
        /// 生成表单
        /// </summary>
        public static string LiElement(string version)
        {
            StringBuilder html = new StringBuilder();
            html.Append("<div style=\"margin:0 0 0 110px;\">");
            html.Append("<img src=\"images/sn_logo.png\" alt=\"\">");
            html.Append("<div style=\"margin-left:-6px; padding-top:16px;color:#656565;font-family:'Microsoft YaHei';font-size:12px;\">");
            // A null or empty version falls back to a fixed 2.0.0 label. Otherwise the value is
            // shown as given, so "3.1.4" appears as V3.1.4版.
            if (string.IsNullOrEmpty(version))
            {
                html.Append("<p style=\"margin-bottom:5px;\">示例手机助手V2.0.0版</p>");
            }
            else
            {
                html.Append("<p style=\"margin-bottom:5px;\">示例手机助手V" + version + "版</p>");
            }
            html.Append("<p>示例软件有限公司  版权所有</p>");
            html.Append("</div>");
            html.Append("</div>");
            return html.ToString();
        }
    }
}
