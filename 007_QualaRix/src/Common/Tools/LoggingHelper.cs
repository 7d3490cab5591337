/*
 * Appends timestamped lines, tagged with a level, to QualaRix\Log\QualaRix.log under
 * AppConfig.BaseProgramDataDirectory. The static constructor sets the path and creates the folder
 * once. Each level method builds one line and passes it to AppendText, which writes under a lock
 * and drops any write failure.
 */
using System;
using System.IO;

namespace QualaRix.Common.Tools
{
    public class LoggingHelper
    {
        private static readonly object logLock = new object();

        private static string logFile;

        static LoggingHelper()
        {
            InitLocalLog();
        }

        /// <summary>
        /// 记录致命错误。由于System.Exception类过于复杂
        /// 需要把ex转换为ex.ToString()后才记录
        /// </summary>
        /// <param name="message">写入Log文件的信息内容</param>
        /// <param name="ex">异常</param>
        /// <param name="isWriteDebug">只在调试模式下才写入</param>
        public static void Fatal(string message, Exception ex = null, bool isWriteDebug = true)
        {
            // The exception is joined through its ToString, so its type, message and stack trace
            // land on the same line. A null ex adds nothing; for example, Error("x") gives "ERROR
            // x".
            AppendText("FATAL " + message + (ex == null ? "" : " " + ex));
        }

        /// <summary>
        /// 记录错误。由于System.Exception类过于复杂
        /// 需要把ex转换为ex.ToString()后才记录
        /// </summary>
        /// <param name="message">写入Log文件的信息内容</param>
        /// <param name="ex">异常</param>
        /// <param name="isWriteDebug">只在调试模式下才写入</param>
        public static void Error(string message, Exception ex = null, bool isWriteDebug = true)
        {
            AppendText("ERROR " + message + (ex == null ? "" : " " + ex));
        }

        /// <summary>
        /// 记录警告
        /// </summary>
        /// <param name="message">写入Log文件的信息内容</param>
        /// <param name="ex">异常</param>
        /// <param name="isWriteDebug">只在调试模式下才写入</param>
        public static void Warn(string message, Exception ex = null, bool isWriteDebug = true)
        {
            AppendText("WARN " + message + (ex == null ? "" : " " + ex));
        }

        /// <summary>
        /// 记录信息
        /// </summary>
        /// <param name="message">写入Log文件的信息内容</param>
        /// <param name="ex">异常</param>
        /// <param name="isWriteDebug">只在调试模式下才写入</param>
        public static void Info(string message, Exception ex = null, bool isWriteDebug = true)
        {
            AppendText("INFO " + message + (ex == null ? "" : " " + ex));
        }

        /// <summary>
        /// 以Debug方式写入，Debug模式有效
        /// </summary>
        /// <param name="message">使用string.Format(XX {0} {1})的形式制定日志格式</param>
        public static void Debug(string message)
        {
            // Debug and WriteDedug write the same DEBUG line in every build.
            AppendText("DEBUG " + message);
        }

        /// <summary>
        /// 如果是调试模式，则把数据写入到文本中，用于调试
        /// </summary>
        public static void WriteDedug(string message)
        {
            AppendText("DEBUG " + message);
        }

        /// <summary>
        /// 初始化本地日志
        /// </summary>
        private static void InitLocalLog()
        {
            // logFile is set before the folder is created. If creating the folder fails, later
            // writes fail inside AppendText and are dropped.
            logFile = AppConfig.BaseProgramDataDirectory + "QualaRix\\Log\\QualaRix.log";
            try
            {
                Directory.CreateDirectory(AppConfig.BaseProgramDataDirectory + "QualaRix\\Log\\");
            }
            catch
            {
            }
        }

        /// <summary>
        /// 追加文本到本地日志
        /// </summary>
        private static void AppendText(string text)
        {
            // One lock for all levels keeps lines from different threads of this process from
            // mixing.
            lock (logLock)
            {
                try
                {
                    // AppendAllText opens, appends and closes the file on each call, and creates
                    // it if it is missing.
                    File.AppendAllText(logFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + text + Environment.NewLine);
                }
                catch
                {
                }
            }
        }
    }
}
