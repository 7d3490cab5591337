/*
 * Appends each message as one line, prefixed with the local time as yyyy-MM-dd HH:mm:ss, to
 * Log\Backer.log under the application base folder; a lock keeps threads of this process from
 * writing at once, and any failure is dropped.
 */
namespace QualaRix.BackgroundService
{
    /// <summary>
    /// My Log Helper
    /// </summary>
    public static class LogHelper
    {
        private static readonly object objLock = new object();


        /// <summary>
        /// Write Log
        /// </summary>
        /// <param name="message">Message for log</param>
        public static void WriteLog(string message)
        {
            lock (objLock)
            {
                try
                {
                    string folder = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Log");
                    // CreateDirectory does nothing if the folder exists, so it is safe on every
                    // call.
                    System.IO.Directory.CreateDirectory(folder);
                    System.IO.File.AppendAllText(System.IO.Path.Combine(folder, "Backer.log"),
                        System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + message + System.Environment.NewLine);
                }
                catch
                {
                }
            }
        }
    }
}
