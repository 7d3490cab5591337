/*
 * Builds the HTML body of the phone information dialog from a ServerAboutPhone object. It shows a
 * heading with the model, then rows of hardware information and rows of system information. Every
 * value passes through Encode, which HTML-encodes its text and turns null into an empty string. A
 * null phoneInfo yields an empty div instead of the form.
 */
using System.Linq;
using System.Net;
using System.Text;
using QualaRix.Model.Service;

namespace QualaRix.Model.MasterControl
{
    /// <summary>
    /// 手机信息
    /// </summary>
    public class PhoneMessageMasterForm
    {
        /// <summary>
        /// 生成表单
        /// </summary>
        public static string LiElement(ServerAboutPhone phoneInfo)
        {
            if (phoneInfo != null)
            {
                StringBuilder html = new StringBuilder();
                html.Append("<div style=\"margin:-5px 0 0 37px;\">");
                // The model appears twice: once as the 18px heading and again in the hardware
                // list.
                html.Append("<div style=\"font-size:18px;margin:0 0 10px 0;\">" + Encode(phoneInfo.Model) + "</div>");
                html.Append("<div style=\"font-size:14px;\">硬件信息</div>");
                html.Append("<div style=\"color:#999999;\">手机型号:" + Encode(phoneInfo.Model) + "</div>");
                html.Append("<div style=\"color:#999999;\">处理器:" + Encode(phoneInfo.Processor) + "</div>");
                html.Append("<div style=\"color:#999999;\">内存：" + Encode(phoneInfo.TotalROM) + "</div>");
                html.Append("<div style=\"color:#999999;\">分辨率：" + Encode(phoneInfo.ScreenPixel) + "</div>");
                html.Append("<div style=\"font-size:14px;margin:20px 0 0px 0;\">系统信息</div>");
                html.Append("<div style=\"color:#999999;\">系统版本:" + Encode(phoneInfo.SystemVersion) + "</div>");
                html.Append("<div style=\"color:#999999;\">内核版本:" + Encode(phoneInfo.KernelVersion) + "</div>");
                html.Append("<div style=\"color:#999999;\">运营商:" + Encode(phoneInfo.NetWorkOperator) + "</div>");
                html.Append("<div style=\"color:#999999;\">网络类型:" + Encode(phoneInfo.NetWorkType) + "</div>");
                html.Append("<div style=\"color:#999999;\">手机串号:" + Encode(phoneInfo.IMEI) + "</div>");
                html.Append("</div>");
                return html.ToString();
            }
            else
            {
                return "<div></div>";
            }
        }

        /// <summary>
        /// Takes object, so properties of any type can be passed. Null returns "" without calling
        /// ToString. Any other value is converted to text and encoded, so "A&amp;B" becomes
        /// "A&amp;amp;B".
        /// </summary>
        private static string Encode(object value)
        {
            return value == null ? string.Empty : WebUtility.HtmlEncode(value.ToString());
        }
    }

}
