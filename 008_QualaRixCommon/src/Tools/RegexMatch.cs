using System.Text.RegularExpressions;

namespace QualaRix.Common.Tools
{
    /// <summary>
    /// Whether a contact is an e-mail address (邮箱) or a number (phone or QQ).
    /// </summary>
    public class RegexMatch
    {
        public static bool MatchYouXiang(string text)
        {
            return text != null && Regex.IsMatch(text, @"^[\w.+-]+@[\w-]+(\.[\w-]+)+$");
        }

        public static bool MatchNumber(string text)
        {
            return text != null && Regex.IsMatch(text, @"^\d+$");
        }
    }
}
