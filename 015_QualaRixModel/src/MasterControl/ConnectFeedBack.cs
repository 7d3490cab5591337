/*
 * Builds the HTML body of the feedback dialog for a phone that is not recognized. It contains a
 * prompt icon with two lines of text, then two labeled text inputs of at most 20 characters each.
 * The MasterResult getter calls LiElement on every read, so the string is rebuilt each time.
 */
using System.Linq;
using System.Text;
using QualaRix.Model;

namespace QualaRix.Model.MasterControl
{
    public class ConnectFeedBack
    {
        public static string MasterResult
        {
            get { return LiElement(); }
            
        }

        private static string LiElement()
        {
            StringBuilder html = new StringBuilder();
            html.Append("<div style=\"margin:0 0 30 40px;line-height: 16px;font-size: 14px;color: #666;\">");
            html.Append("<img src=\"images/Prompt_3.png\" alt=\"\">");
            html.Append("<span >若你的手机未识别，可在此处反馈您的手机型号，</span>");
            html.Append("<span>我们将尽快解决此型号适配问题。</span>");
            html.Append("</div>");

            html.Append("<div class=\"user-way posr\" style=\"margin-top: 6px;line-height: 42px;\">");
            html.Append("<span class=\"user-cont\" style=\"margin: 0 10px 0 40px; color: #333; font-size: 14px;\">品牌</span>");
            // The input labeled 品牌 (brand) has id feedbackModel, and the input labeled 型号 (model)
            // has id feedbackType. The novalue attribute carries the hint text for each.
            html.Append("<input id=\"feedbackModel\" type=\"text\" maxlength=\"20\" class=\"user-input\" style=\"width: 210px; padding: 5px; line-height: 18px; font-size: 12px;color: #999;border: 1px solid #bbb;\" novalue=\"请输入您的手机品牌\">");
            html.Append("</div>");
            html.Append("<div class=\"user-way posr\" style=\"margin-top: 6px;line-height: 42px;\">");
            html.Append("<span class=\"user-cont\"  style=\"margin: 0 10px 0 40px; color: #333; font-size: 14px;\">型号</span>");
            html.Append("<input id=\"feedbackType\"  type=\"text\" maxlength=\"20\" class=\"user-input\" style=\"width: 210px; padding: 5px; line-height: 18px; font-size: 12px;color: #999;border: 1px solid #bbb;\" novalue=\"请输入您的手机型号\">");
            html.Append("</div>");

            return html.ToString();
        }
    }

}
