using System.Text.RegularExpressions;

namespace QualaRix.Common.Tools
{
    /// <summary>
    /// Whether a text is a phone number: digits, optionally led by + (e.g. +8613800138000, 10086).
    /// </summary>
    public static class PhoneNumberHelper
    {
        public static bool IsPhoneNumber(string text)
        {
            return text != null && Regex.IsMatch(text.Trim(), @"^\+?\d{3,20}$");
        }
    }
}
