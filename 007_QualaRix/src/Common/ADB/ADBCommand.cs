/*
 * Runs the bundled adb executable with an argument string and returns what it writes to standard
 * output. Execute forwards to execOuterProgram, which reads all output or a fixed number of lines,
 * and can stop waiting after a timeout. On the timed path a watchdog thread kills adb processes
 * once the wait runs out. The static OpenTime, isKill and killId fields are shared by every call
 * and tie each watchdog to the most recent timed call.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace QualaRix.Common.ADB
{
    public class ADBCommand
    {
        /// <summary>
        /// Delay in milliseconds that the watchdog sleeps; every call to execOuterProgram
        /// overwrites it.
        /// </summary>
        private static int OpenTime=0;

        private static bool isKill = false;

        /// <summary>
        /// Counter identifying the newest timed call. A watchdog acts only while its captured id
        /// still equals this value, so an older watchdog does nothing once a newer timed call has
        /// started.
        /// </summary>
        private static int killId = 0;

        public static string ADBPATH = Model.AppConfig.BaseDirectory+ "ScreenShot\\snadb.exe";

        /// <summary>
        /// 执行adb命令
        /// </summary>
        /// <returns></returns>
        public static string Execute(string cmdString, int readerLineCnt = 0, int waitmillisecond = 0,int flag=0)
        {
            return execOuterProgram(ADBPATH, cmdString, readerLineCnt, waitmillisecond);
        }


        private static string execOuterProgram(string proName, string arguments, int readerLineCnt = 0, int waitmillisecond=0)
        {
            OpenTime = waitmillisecond;
            string returnValue = "";
            ProcessStartInfo pro = new ProcessStartInfo();
            pro.WorkingDirectory = "";
            pro.CreateNoWindow = true;
            pro.RedirectStandardInput = true;
            pro.RedirectStandardOutput = true;
            pro.UseShellExecute = false;
            pro.FileName = proName;
            pro.Arguments = arguments;
            pro.WorkingDirectory = @"C:\";
            pro.CreateNoWindow = true;
            Process proCommand = System.Diagnostics.Process.Start(pro);
#region MyRegion
            // A non-zero wait starts the watchdog and waits at most that long. With 15000, any
            // process named adb or snadb is killed after 15 s if isKill is still set by then.
            if (waitmillisecond != 0)
            {
                isKill = true;
                int id = ++killId;
                Thread t = new Thread(() => KillAdb(id));
                t.Start();
                proCommand.WaitForExit(waitmillisecond);
            }
#endregion
            StreamReader sOut = proCommand.StandardOutput;
            // A positive count joins up to that many lines with no separators. Zero reads
            // everything, and a negative count reads nothing.
            if (readerLineCnt > 0)
            {
                for (int i = 0; i < readerLineCnt; i++)
                {
                    if (!sOut.EndOfStream)
                    {
                        returnValue += sOut.ReadLine();
                    }
                }

            }
            else if(readerLineCnt==0)
            { returnValue = sOut.ReadToEnd(); }
            // Without a timeout, the rest of the output is drained before WaitForExit, so a full
            // redirected pipe cannot keep the child from exiting.
            if (waitmillisecond == 0)
            {
                // 读取输出后再等待退出
                sOut.ReadToEnd();
                proCommand.WaitForExit();
            }
            proCommand.Close();
            isKill = false;
            return returnValue;
        }
        /// <summary>
        /// Runs on its own thread and kills only if no newer timed call has started (id check) and
        /// isKill has not been cleared by a finishing call.
        /// </summary>
        private static void KillAdb(int id)
        {
            Thread.Sleep(OpenTime);
            if (isKill && id == killId)
            {
                KillProcess("adb");
                KillProcess("snadb");
            }
        }

        /// <summary>
        /// Waits for the process to exit, then reads lines until Peek reports the end, joining them
        /// without separators.
        /// </summary>
        public static string execADBProgram()
        {
            string returnValue = "";
            ProcessStartInfo pro = new ProcessStartInfo();
            pro.WorkingDirectory = "";
            pro.CreateNoWindow = true;
            pro.RedirectStandardInput = true;
            pro.RedirectStandardOutput = true;
            pro.UseShellExecute = false;
            pro.FileName = ADBPATH;
            pro.Arguments = " devices ";
            Process proCommand = System.Diagnostics.Process.Start(pro);

            proCommand.WaitForExit();
            StreamReader sOut = proCommand.StandardOutput;
            while (sOut.Peek() != -1)
            {
                returnValue += sOut.ReadLine();
            }
            proCommand.Close();
            return returnValue;
        }


        /// <summary>
        /// 杀掉指定进程
        /// </summary>
        /// <param name="processName"></param>
        public static void KillProcess(string processName)
        {
            try
            {
                Process[] myproc = Process.GetProcessesByName(processName);
                foreach (Process item in myproc)
                {
                    item.Kill();
                }
            }
            catch (Exception) { }
        }


    }
}
