/*
 * Builds HTML fragments for dialogs as plain strings: the settings form, the download-path row
 * that form embeds, a countdown line, and three variants of a warning body. SettingFromResult
 * reads five boolean settings from SettingsInfo. For each radio pair it writes checked on exactly
 * one input, and for each checkbox it writes checked only when the flag is true. It then appends
 * the save-path row from SetingSavePath. The other methods join their arguments into fixed markup
 * and return the result.
 */
using System.Linq;
using System.Text;
using QualaRix.Model.Service;

namespace QualaRix.Model
{
    /// <summary>
    /// 对话框母版表单
    /// </summary>
    public class DialogMasterForm
    {
        /// <summary>
        /// 得到设置对话框表单
        /// </summary>
        public static string SettingFromResult(SettingsInfo settingInfo)
        {
            // The fragment is a single ul. Each setting is an li with class f that holds a
            // tip-left label and a tip-right block of controls, and each li is closed before the
            // next one opens.
            StringBuilder html = new StringBuilder();

            html.Append("<ul class=\"tip-ul\">");
            html.Append("<li class=\"f\">");
            html.Append("<div class=\"tip-left\">安装路径选择</div>");
            html.Append("<div class=\"tip-right\">");
            html.Append("<div class=\"f\">");
            html.Append("<div>");
            // Install location: both radios share the name install. When IsRom is true, IsRomRadio
            // is checked; when it is false, IsSdRadio is checked. The same flag is tested once for
            // each input.
            if (settingInfo.IsRom)
            {
                html.Append("<input id=\"IsRomRadio\" checked=\"checked\" type=\"radio\" name=\"install\"><span>优先安装到手机内存</span>");
            }
            else
            {
                html.Append("<input id=\"IsRomRadio\"  type=\"radio\" name=\"install\"><span>优先安装到手机内存</span>");
            }
            html.Append("</div>");
            html.Append("</div>");
            html.Append("<div class=\"f\">");
            html.Append("<div>");
            if (settingInfo.IsRom)
            {
                html.Append("<input id=\"IsSdRadio\"  type=\"radio\" name=\"install\"><span>优先安装到SD卡 </span>");
            }
            else
            {
                html.Append("<input id=\"IsSdRadio\" checked=\"checked\" type=\"radio\" name=\"install\"><span>优先安装到SD卡 </span>");
            }
            html.Append("</div>");
            html.Append("</div>");
            html.Append("</div>");
            html.Append("</li>");

            html.Append("<li class=\"f\">");
            html.Append("<div class=\"tip-left\">点击关闭按钮</div>");
            html.Append("<div class=\"tip-right\">");
            html.Append("<div>");
            // Close button: when IsCloseApp is true, clickMinRadio (minimize to tray) is checked;
            // when it is false, clickCloseRadio (close the program) is checked. The shared name
            // close keeps the pair exclusive.
            if (settingInfo.IsCloseApp)
            {
                html.Append("<input id=\"clickMinRadio\" checked=\"checked\" type=\"radio\" name=\"close\"><span>最小化托盘</span>");
            }
            else
            {
                html.Append("<input id=\"clickMinRadio\" type=\"radio\" name=\"close\"><span>最小化托盘</span>");
            }
            html.Append("</div>");
            html.Append("<div>");
            if (settingInfo.IsCloseApp)
            {
                html.Append("<input id=\"clickCloseRadio\"  type=\"radio\" name=\"close\"><span>关闭程序</span>");
            }
            else
            {
                html.Append("<input id=\"clickCloseRadio\" checked=\"checked\" type=\"radio\" name=\"close\"><span>关闭程序</span>");
            }
            html.Append("</div>");
            html.Append("</div>");
            html.Append("</li>");

            html.Append("<li class=\"f\">");
            html.Append("<div class=\"tip-left\">悬浮窗</div>");
            html.Append("<div class=\"tip-right\">");
            html.Append("<div>");
            // Floating window: when IsSideWindows is true, startformRadio is checked; when it is
            // false, noformRadio is checked. The pair shares the name suspend.
            if (settingInfo.IsSideWindows)
            {
                html.Append("<input id=\"startformRadio\" checked=\"checked\" type=\"radio\" name=\"suspend\"><span>启动手机助手时启动悬浮窗</span>");
            }
            else
            {
                html.Append("<input id=\"startformRadio\" type=\"radio\" name=\"suspend\"><span>启动手机助手时启动悬浮窗</span>");
            }
            html.Append("</div>");
            html.Append("<div>");
            if (settingInfo.IsSideWindows)
            {
                html.Append("<input id=\"noformRadio\" type=\"radio\" name=\"suspend\"><span>不使用悬浮窗</span>");
            }
            else
            {
                html.Append("<input id=\"noformRadio\"  checked=\"checked\" type=\"radio\" name=\"suspend\"><span>不使用悬浮窗</span>");
            }
            html.Append("</div>");
            html.Append("</div>");
            html.Append("</li>");

            html.Append("<li class=\"f\">");
            html.Append("<div class=\"tip-left\">启动客户端</div>");
            html.Append("<div class=\"tip-right\">");
            html.Append("<div>");
            // Starting on phone connection and the APK file association are single checkboxes, so
            // each flag only decides whether checked is written.
            if (settingInfo.IsStartSelf)
            {
                html.Append("<input id=\"startSelfRadio\" checked=\"checked\" type=\"checkbox\" name=\"client\"><span>监测到手机连接电脑自动启动示例助手</span>");
            }
            else
            {
                html.Append("<input id=\"startSelfRadio\" type=\"checkbox\" name=\"client\"><span>监测到手机连接电脑是自动启动示例助手</span>");
            }
            html.Append("</div>");
            html.Append("</div>");
            html.Append("</li>");

            html.Append("<li class=\"f\">");
            html.Append("<div class=\"tip-left\">关联APK文件</div>");
            html.Append("<div class=\"tip-right\">");
            html.Append("<div>");
            if (settingInfo.IsRelativeApk)
            {
                html.Append("<input id=\"apkRadio\" checked=\"checked\" type=\"checkbox\" name=\"apk\"><span>双击本地APK文件直接进行安装应用</span>");
            }
            else
            {
                html.Append("<input id=\"apkRadio\" type=\"checkbox\" name=\"apk\"><span>双击本地APK文件直接进行安装应用</span>");
            }
            html.Append("</div>");
            html.Append("</div>");
            html.Append("</li>");

            html.Append("<li class=\"f\">");

            // SetingSavePath supplies the body of this last li. It is public and returns the same
            // markup when called on its own.
            html.Append(SetingSavePath(settingInfo.FileSavePath));

            html.Append("</li>");

            html.Append("</ul>");
            return html.ToString();
        }

        /// <summary>
        /// 存储路径母版页
        /// </summary>
        public static string SetingSavePath(string path)
        {
            StringBuilder html = new StringBuilder();
            html.Append("<div class=\"tip-left\">下载存储位置</div>");
            html.Append("<div class=\" f nom\">");
            // The path is placed as the text of the div with id downloadText. A null path leaves
            // the div empty, because string concatenation treats null as an empty string.
            html.Append("<div type=\"text\" class=\"searchbox\" id=\"downloadText\">" + path + "</div>");
            html.Append("<a href=\"#\" id=\"Spathbtn\" style=\"margin-left:5px;\" class=\"posr appcolorBlue\">修改默认储存路径</a>");
            html.Append("</div>");
            return html.ToString();
        }

        /// <summary>
        /// 倒计时关闭
        /// </summary>
        public static string WaitCloseSecondResult(string secondNum, string content)
        {
            // secondNum and content are joined with no separator, so "5" and " seconds" give "5
            // seconds" after the leading space.
            string html = "<p id=\"waitSecond\" class=\"close-tip\" style=\"margin-left: 95px\"> " + secondNum + content + "</p>";
            return html;
        }

        /// <summary>
        /// 提示框结果树
        /// </summary>
        public static string WarningResult(string content, int index)
        {
            string html = "";
            // Only index 1 selects the dialog-imgconfirm icon. Every other value, including 0 and
            // negative numbers, gets dialog-imgselect.
            if (index == 1)
            {
                html = "<div class=\"f\"><div class=\"dialog-imgconfirm\"></div><div class=\"dialog-info\">" + content + "</div></div>";
            }
            else
            {
                html = "<div class=\"f\"><div class=\"dialog-imgselect\"></div><div class=\"dialog-info\">" + content + "</div></div>";
            }
            return html;
        }

        /// <summary>
        /// 针对含有不操作助手的弹出对话框进行的修改
        /// </summary>
        public static string WarningSelectIcon(string content)
        {
            // Uses the same layout as WarningResult but with the icon class dialog-img.
            string html = "<div class=\"f\"><div class=\"dialog-img\"></div><div class=\"dialog-info\">" + content + "</div></div>";
            return html;
        }

        /// <summary>
        /// 提示框结果树
        /// </summary>
        public static string WarningResult(string content)
        {
            // Produces output identical to WarningSelectIcon for the same content.
            string html = "<div class=\"f\"><div class=\"dialog-img\"></div><div class=\"dialog-info\">" + content + "</div></div>";
            return html;
        }
    }
}
