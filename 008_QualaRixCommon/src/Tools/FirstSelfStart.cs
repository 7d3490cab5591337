/*
 * Adds or removes a value named appName under the current user's Run key; Windows runs each
 * value's command when that user logs on.
 */
using Microsoft.Win32;

namespace QualaRix.Common.Tools
{
    /// <summary>
    /// 开机自启动：当前用户的 Run 注册表项
    /// </summary>
    public class FirstSelfStart
    {
        private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";

        public static void SetAutoRun(string appName, string exePath)
        {
            using (RegistryKey run = Registry.CurrentUser.CreateSubKey(RunKey))
            {
                // Quoting the path keeps spaces in it from splitting the command.
                run.SetValue(appName, "\"" + exePath + "\"");
            }
        }

        public static void CancellAutoRun(string appName, string exePath)
        {
            using (RegistryKey run = Registry.CurrentUser.CreateSubKey(RunKey))
            {
                // false makes a missing value no error.
                run.DeleteValue(appName, false);
            }
        }
    }
}
