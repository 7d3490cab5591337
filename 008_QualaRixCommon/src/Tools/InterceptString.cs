namespace QualaRix.Common.Tools
{
    /// <summary>
    /// Character tests of typed text.
    /// </summary>
    public class InterceptString
    {
        /// <summary>Whether the character at index is a Chinese character.</summary>
        public static bool IsChineseLetter(string text, int index)
        {
            if (string.IsNullOrEmpty(text) || index < 0 || index >= text.Length)
            {
                return false;
            }
            return text[index] >= 0x4E00 && text[index] <= 0x9FFF;
        }
    }
}
