using System;

namespace QualaRix.Common.Tools
{
    /// <summary>
    /// The phone's dates are milliseconds since 1970-01-01 UTC, as text; these turn them into
    /// local times and back.
    /// </summary>
    public class ConvertDateTime
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static DateTime GetTime(string milliseconds)
        {
            return Epoch.AddMilliseconds(long.Parse(milliseconds)).ToLocalTime();
        }

        public static string ConvertDateTimeInt(DateTime time)
        {
            return ((long)(time.ToUniversalTime() - Epoch).TotalMilliseconds).ToString();
        }
    }
}
