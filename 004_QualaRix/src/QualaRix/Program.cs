/*
 * Starts the application as a single instance guarded by a named mutex. The first process reads an
 * .apk path from the command line and opens MainForm with it. A later process instead brings the
 * existing window forward, using a handle taken from settings. If that later process was given an
 * .apk path, it stores the path through GetConfigureFolderPath and posts a message to the running
 * window, which does the install; the path travels through storage, not through the message.
 * StartApp is an older start path that relaunches with elevation when the user is not an
 * administrator.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.IO;
using System.Security.Principal;
using QualaRix.Common.Tools;
using QualaRix.Service;
using QualaRix.IService;

namespace QualaRix
{
    static class Program
    {
        #region 窗口显示以及进程检测
        /// <summary>
        /// Show-command values passed to ShowWindowAsync: SW_RESTORE is used for a minimized window
        /// and SW_SHOWNORMAL for any other.
        /// </summary>
        private const int SW_SHOWNORMAL = 1;
        private const int SW_RESTORE = 9;

        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "IsIconic")]
        private static extern bool IsIconic(IntPtr hWnd);  //判断窗口是否被最小化

        [DllImport("user32.dll", EntryPoint = "IsZoomed")]
        private static extern bool IsZoomed(IntPtr hWnd);   //窗口是否最大化

        [DllImport("user32.dll", EntryPoint = "GetForegroundWindow")]
        private static extern IntPtr GetForegroundWindow();   //获得最前的窗口

        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr GetWindowThreadProcessId(IntPtr hWnd, IntPtr ProcessId);  //获得进程ID
        #endregion
        #region 安装包无窗口启动
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern bool PostMessage(IntPtr hwnd, int wMsg, int wParam, int lParam);
        #endregion
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main(string[] Args)
        {
            bool flag = false; //进程是否已运行标识
            string strMessage = "QualaRix";

            // flag comes back true only when this call created the named mutex. The using block
            // holds the mutex for the whole of Application.Run, so later launches see it as taken
            // until the first instance's form closes.
            using (System.Threading.Mutex mutex = new System.Threading.Mutex(true, strMessage, out flag))
            {
                string relativeApkPath = null;
                // The path is read before the branch because both cases need it: the first
                // instance passes it to MainForm and a later one forwards it. Null means no .apk
                // argument was given.
                relativeApkPath = GetRelativeAppPath(relativeApkPath); //为了当双击的时候收集应用包名
                if (flag)
                {
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Application.Run(new MainForm(relativeApkPath));
                }
                else
                {
                    QualaRix.Properties.Settings set = new global::QualaRix.Properties.Settings();

                    // The stored setting is cast to a window handle, and that handle is used for
                    // every window call below.
                    IntPtr iTemp = (IntPtr)(set.w);  //获得窗口句柄

                    SetForegroundWindow(iTemp);

                    // A minimized window needs SW_RESTORE to return to its earlier size and
                    // position; any other window is just shown normally.
                    if (IsIconic(iTemp))
                    {
                        ShowWindowAsync(iTemp, SW_RESTORE);
                    }
                    else
                    {
                        ShowWindowAsync(iTemp, SW_SHOWNORMAL);
                    }
                    if (!string.IsNullOrEmpty(relativeApkPath))
                    {
                        // The message is posted only when saving the path reports success, because
                        // the receiving window reads the path from storage; lParam 0 carries no
                        // data.
                        bool ischeck = Common.Tools.GetConfigureFolderPath.SaveRelativeApkPath(relativeApkPath);
                        if (ischeck)
                            PostMessage(iTemp, 101, 101, 0); //发送消息给主界面，去安装应用包
                    }

                }
            }
        }
        /// <summary>
        /// Matches the WaitCallback shape and takes the path as its state object; a non-empty path
        /// is handed to the download service's local install.
        /// </summary>
        private static void InstallRelativeApk(object state)
        {
            string relativeApkPath = (string)state;
            relativeApkPath = @"D:\Zalronia\com.baidu.hao123.apk";
            if (!string.IsNullOrEmpty(relativeApkPath))
            {
                IAppDownloadService DowndownSystemApplicationService = QualaRix.Service.Factory.iAppDownloadService;
                DowndownSystemApplicationService.LocalAppInstal(relativeApkPath);
            }
        }
        
        /// <summary>
        /// Scans every command-line argument, including the executable path at index 0, and keeps
        /// the last one whose extension is .apk; the comparison is case-sensitive. Example:
        /// QualaRix.exe C:\apps\a.apk C:\apps\b.apk returns C:\apps\b.apk. With no match the
        /// incoming value, null from Main, is returned unchanged.
        /// </summary>
        private static string GetRelativeAppPath(string relativeApkPath)
        {
            string[] agrs = System.Environment.GetCommandLineArgs();
            foreach (string arg in agrs)
            {
                // An exception raised for one argument, such as from GetExtension, is swallowed
                // and the scan moves on to the next argument.
                try
                {
                    if (!string.IsNullOrEmpty(arg))
                    {
                        if (System.IO.Path.GetExtension(arg)==".apk" || System.IO.Path.GetExtension(arg)=="apk")
                        {
                            relativeApkPath = arg;
                        }
                    }
                }
                catch 
                {
                }
            }
            return relativeApkPath;
        }
        #region 过时方法
        /// <summary>
        /// Runs MainForm directly when the current Windows identity is in the Administrators role.
        /// Otherwise it starts a new copy of this executable with the runas verb, which asks for
        /// elevation, passes the arguments joined by single spaces, and exits this one.
        /// </summary>
        static void StartApp(string[] Args, string relativePath)
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            Application.EnableVisualStyles();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            if (principal.IsInRole(WindowsBuiltInRole.Administrator))
            {
                Application.EnableVisualStyles();
                Application.Run(new MainForm(relativePath));
            }
            else
            {
                Process.Start(new ProcessStartInfo { FileName = Application.ExecutablePath, Arguments = string.Join(" ", Args), Verb = "runas" });
                Application.Exit();
            }
        }
        #endregion
    }
}
