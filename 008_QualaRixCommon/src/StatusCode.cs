namespace QualaRix.Common
{
    /// <summary>
    /// The Result of a ClientResult: 0 succeeded, 1 failed.
    /// </summary>
    public static class StatusCode
    {
        public const int OK = 0;

        public const int ERROR = 1;
    }
}
