namespace ralsarex
{
    /// <summary>
    /// 语言
    /// </summary>
    public enum BrowserLanguage
    {
        /// <summary>
        /// Numbering starts at 1, so an unset value of 0 names no language.
        /// </summary>
        Chinese = 1,
        English = 2
    }
}
