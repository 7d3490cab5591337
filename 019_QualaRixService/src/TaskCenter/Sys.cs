/*
 * Static helpers that hand a command string to SyncCmd or LightSyncCmd, and check for Java by
 * running "where java" and reading the error text passed back to the callback.
 */
using System;
namespace QualaRix.Service.TaskCenter
{
    public class Sys {
        /// <summary>
        /// 同步运行指示命令
        /// </summary>
        /// <param name="cmd"></param>
        public static void Run(String cmd)
        {
            SyncCmd syncCmd = new SyncCmd(null);
            syncCmd.run(cmd);
        }

        /// <summary>
        /// 同步运行指示命令
        /// </summary>
        /// <param name="cmd"></param>
        public static void Run(String cmd, OnCmdExitHandler handler)
        {
            LightSyncCmd syncCmd = new LightSyncCmd(handler);
            syncCmd.run(cmd);
        }
        //where java
        public static Boolean isJavaInstalled() {
            String cmd = "where java";
            // Starts true and only the callback can clear it, so any non-blank error text means no
            // Java; if the callback has not run by the time run returns, true is reported.
            Boolean hasJava = true;
            LightSyncCmd syncCmd = new LightSyncCmd(delegate(String info, String error)
            {
                if (!string.IsNullOrWhiteSpace(error)) {
                    hasJava = false;
                    return;
                }
            });
            syncCmd.run(cmd);
            return hasJava;
        }

    }
}
