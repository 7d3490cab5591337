/*
 * Builds the HTML body of the general feedback dialog: a richtext area with a character counter, a
 * contact input of at most 30 characters, and a hidden format-error line. The MasterResult getter
 * calls LiElement on every read, so the markup is rebuilt each time.
 */
using System.Linq;
using System.Text;
using QualaRix.Model;

namespace QualaRix.Model.MasterControl
{
    public class FeedBackMasterForm
    {
        public static string MasterResult
        {
            get { return LiElement(); }
            
        }

        private static string LiElement()
        {
            StringBuilder html = new StringBuilder();
            html.Append("<richtext cols=\"30\" rows=\"10\" class=\"user-area\" style=\"width: 290px; height: 100px; padding: 5px; margin: 0 40px; line-height: 18px; font-size: 12px; resize: none;color: #999;border: 1px solid #bbb;\" value=\"用的不爽或有意见，欢迎来神吐槽！\"></richtext>");
            html.Append("<p class=\"user-tip show-J\" style=\"margin: 0 40px; color: #666; font-size: 12px; text-align: right\">");
            // The counter is written as 1 of 240, with curr-J and total-J marking the two numbers.
            // Nothing here updates them.
            html.Append("<span class=\"curr-J\">1</span>");
            html.Append("/<span class=\"total-J\">240</span>");
            html.Append("</p>");

            html.Append("<div class=\"user-way posr\" style=\"margin-top: 6px;line-height: 42px;\">");
            html.Append("<span class=\"user-cont\" style=\"margin: 0 10px 0 40px; color: #333; font-size: 14px;\">联系方式</span>");
            html.Append("<input id=\"contackway\" type=\"text\"  maxlength=\"30\" class=\"user-input\" style=\"width: 210px; padding: 5px; line-height: 18px; font-size: 12px;color: #999;border: 0 solid #bbb;\" novalue=\"请输入您的邮箱、手机号码或QQ号\">");
            html.Append("</div>");

            // visibility:hidden keeps the error icon and the checkFormat message in the layout but
            // invisible.
            html.Append("<p class=\"user-tip show-J\" style=\"margin-left:110px; color: #666; font-size: 12px; text-align: left;visibility:hidden\">");
            html.Append("<img src=\"images/error_03.png\" alt=\"\">");
            html.Append("<span id=\"checkFormat\" class=\"curr-J\" >格式不正确!</span>");
            html.Append("</p>");

            return html.ToString();
        }
    }

}
