/*
 * Receives download links from page script, turns them into AppDetail download tasks and reports
 * their progress back to the page. Both click handlers stop at video links with a tip and record
 * the link in the shared static urlMeg. They then parse app name, icon, package and version code
 * from the link's '&'-separated parts, queue the task with the download service and start a
 * thread-pool worker. That worker polls the download-status cache by app name and calls
 * ChromeWebBrowser.UpdateAppStatus on state changes until a terminal state. getApkStatus answers
 * the page by comparing an installed app's version code with one the page supplies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using QualaRix.Service;
using QualaRix.Default;
using System.Windows.Forms;
using QualaRix.IService;
using QualaRix.IService.AppManage;
using QualaRix.Model.Service;
using QualaRix.Model;
using QualaRix.Common.Tools;

namespace ralsarex
{
    public class CallbackObjectForJs
    {
        /// <summary>
        /// Static, so it is shared by all instances and holds whichever link either handler
        /// received last.
        /// </summary>
        public static string urlMeg;
        /// <summary>
        /// 在Js里点击按钮 右键另存时调用此方法
        /// </summary>
        /// <param name="msg">右键另存返回当前连接地址
        /// 将非苏宁下载的视频屏蔽掉（方法是检查URL是否包含video）</param>
        public void showMessage(string msg)
        {
            // A video link only shows a tip just below the mouse pointer and queues nothing.
            if (msg.Contains("content-type=video"))
            {
                MsgForm.GetInstance().ShowMsg(MsgType.PPTVTip, Control.MousePosition.X, Control.MousePosition.Y + 10, 2500);
                return;
            }
            urlMeg = msg;
            // Only links with an application content type are parsed; any other link is recorded
            // in urlMeg and otherwise ignored.
            if (urlMeg.IndexOf("content-type=application") > -1)
            {
                // Parses the text after the first '#'; with no '#', IndexOf gives -1, so the whole
                // link is parsed.
                string arg = msg.Substring(msg.IndexOf("#") + 1);
                Dictionary<string, string> filters = new Dictionary<string, string>();
                string[] args = arg.Split('&');
                foreach (string s in args)
                {
                    // The first part containing name= wins. Because filename= also contains name=,
                    // a filename part placed before the name part fills name too. For icon,
                    // content-type, filename and vcode the last matching part wins. Each value is
                    // the text after the part's first '='. Example:
                    // #name=Foo&icon=i.png&filename=com.foo&vcode=12 gives name Foo, icon i.png,
                    // filename com.foo and vcode 12.
                    if (s.Contains("name=") && !filters.ContainsKey("name"))
                        filters.Add("name", s.Substring(s.IndexOf("=") + 1));
                    if (s.Contains("icon"))
                    {
                        if (filters.ContainsKey("icon"))
                            filters["icon"] = s.Substring(s.IndexOf("=") + 1);
                        else
                            filters.Add("icon", s.Substring(s.IndexOf("=") + 1));
                    }
                    if (s.Contains("content-type"))
                    {
                        if (filters.ContainsKey("content-type"))
                            filters["content-type"] = s.Substring(s.IndexOf("=") + 1);
                        else
                            filters.Add("content-type", s.Substring(s.IndexOf("=") + 1));
                    }
                    if (s.Contains("filename="))
                    {
                        if (filters.ContainsKey("filename"))
                            filters["filename"] = s.Substring(s.IndexOf("=") + 1);
                        else
                            filters.Add("filename", s.Substring(s.IndexOf("=") + 1));
                    }
                    if (s.Contains("vcode"))
                    {
                        if (filters.ContainsKey("vcode"))
                            filters["vcode"] = s.Substring(s.IndexOf("=") + 1);
                        else
                            filters.Add("vcode", s.Substring(s.IndexOf("=") + 1));
                    }
                }

                
                AppDetail appDetail = new AppDetail();
                if (filters.ContainsKey("name"))
                    appDetail.AppName = filters["name"];
                if (filters.ContainsKey("icon"))
                    appDetail.IconLocation = filters["icon"];
                // The package name falls back to name when filename is missing; with neither
                // present, no task is queued.
                if (filters.ContainsKey("filename"))
                    appDetail.PackageName = filters["filename"];
                else if (filters.ContainsKey("name"))
                    appDetail.PackageName = filters["name"];
                else
                    return;

                // int.Parse throws on a non-numeric vcode, and this method has no catch, so the
                // exception leaves the method before any task is added.
                if (filters.ContainsKey("vcode"))
                    appDetail.CurrentVersionCode = int.Parse(filters["vcode"]);
                else
                    appDetail.CurrentVersionCode = 0;
                appDetail.ApkDownloadPath = msg;
                appDetail.AppStatus = AppStatus.Waiting;
                IAppDownloadService iAppDownloadService = QualaRix.Service.Factory.iAppDownloadService;
                iAppDownloadService.AddTaskCenter(appDetail);
                // The worker receives the app name, which it uses as the key into the status
                // cache.
                System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadProcUpdateStatus), appDetail.AppName);
            }
        }
        /// <summary>
        /// js 页面下载按钮 左键调用接口
        /// </summary>
        /// <param name="msg"></param>
        public void showMessage1(string msg)
        {
            if (msg.Contains("content-type=video"))
            {
                MsgForm.GetInstance().ShowMsg(MsgType.PPTVTip, Control.MousePosition.X, Control.MousePosition.Y + 10, 2500);
                return;
            }
            urlMeg = msg;
            try
            {
                // Also accepts links whose path contains /app/download. Parsing here is positional
                // over the whole link split on '&', not by key.
                if (urlMeg.IndexOf("content-type=application") > -1 || urlMeg.IndexOf("/app/download") > -1)
                {
              
                    string msg_strs = urlMeg;
                    // 应用名称
                    string appName = string.Empty;
                    // icon
                    string icon = string.Empty;
                    // 应用包名
                    string filename = string.Empty;
                    // 应用版本号
                    string appCode = string.Empty;
                    // 分割
                    string[] temp_strs = msg_strs.Split('&');

                    // 应用名称
                    if (temp_strs.Length >= 2)
                    {
                        // The name is the third '='-separated piece of the second part, so a part
                        // like x=name=Foo yields Foo; fewer pieces leave the name empty.
                        string[] tempName=temp_strs[1].Split('=');
                        if (tempName.Length >= 3)
                        {
                            appName = tempName[2];
                        }
                    }
                    //  icon
                    if (temp_strs.Length >= 3)
                    {
                        // The icon is the second piece of the third part; an icon value that
                        // itself contains '=' is cut at that '='.
                        string[] tempIcon= temp_strs[2].Split('=');
                        if (tempIcon.Length >= 2)
                        {
                            icon = tempIcon[1];
                        }
                    }

                    //  filename
                    if (temp_strs.Length >= 5)
                    {
                        // The filename comes from the fifth part with .apk removed, so
                        // filename=com.foo.apk gives com.foo.
                        string[] tempFilename = temp_strs[4].Split('=');
                        if (tempFilename.Length >= 2)
                        {
                            filename = tempFilename[1].Replace(".apk","");
                        }
                    }
                    //  appCode
                    if (temp_strs.Length >= 6)
                    {
                        // The version code comes from the sixth part. Missing parts leave their
                        // fields empty, and the task is still queued.
                        string[] tempCode = temp_strs[5].Split('=');
                        if (tempCode.Length >= 2)
                        {
                            appCode = tempCode[1];
                        }
                    }


                    AppDetail appDetail = new AppDetail();
                    appDetail.AppName = appName.Trim();
                    appDetail.ApkDownloadPath = urlMeg;
                    appDetail.IconLocation = icon;
                    appDetail.PackageName = filename;
                    appDetail.AppStatus = AppStatus.Waiting;
                    // An absent code becomes 0. A non-numeric code makes int.Parse throw, which
                    // the catch below logs, so no task is added.
                    if (string.IsNullOrEmpty(appCode))
                        appCode = "0";
                    appDetail.CurrentVersionCode = int.Parse(appCode);
                    IAppDownloadService iAppDownloadService = QualaRix.Service.Factory.iAppDownloadService;
                    iAppDownloadService.AddTaskCenter(appDetail);
                    System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadProcUpdateStatus), appDetail.AppName);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.Error("截取应用下载地址错误",ex,true);
            }
        }

        /// <summary>
        /// Loops on the thread-pool thread, rereading the cache entry about every millisecond and
        /// acting only when its status differs from the last one seen. WillExist reports 0 and
        /// keeps polling. Finished reports 1, and Failed, Move or Pause report 3; each of these
        /// ends the loop. Other statuses are only remembered. The loop has no other exit, so an
        /// entry that never reaches one of those states keeps the thread looping.
        /// </summary>
        private void ThreadProcUpdateStatus(object state)
        {
            AppDetail appDetail=null;

            // Starting from Waiting means a first cache read that still shows Waiting sends
            // nothing.
            AppStatus status = AppStatus.Waiting;
            while (true)
            {
                appDetail = DataCollectionCache<AppDetail>.GetCollectionCache(DataCacheKey.AppDownloadStatus, state.ToString());
                if (appDetail != null && appDetail.AppStatus != status)
                {
                    status = appDetail.AppStatus;
                    if (appDetail.AppStatus == AppStatus.WillExist)
                    {
                        ChromeWebBrowser.UpdateAppStatus(appDetail.PackageName, appDetail.CurrentVersionCode.ToString(), 0);
                    }
                    else if (appDetail.AppStatus == AppStatus.Finished)
                    {
                        ChromeWebBrowser.UpdateAppStatus(appDetail.PackageName, appDetail.CurrentVersionCode.ToString(), 1);
                        break;
                    }
                    else if (appDetail.AppStatus == AppStatus.Failed || appDetail.AppStatus == AppStatus.Move || appDetail.AppStatus == AppStatus.Pause)
                    {
                        ChromeWebBrowser.UpdateAppStatus(appDetail.PackageName, appDetail.CurrentVersionCode.ToString(), 3);
                        break;
                    }

                }
                Thread.Sleep(1);
            }
        }
        /// <summary>
        /// Looks up the installed app by package name and compares version codes. An installed code
        /// lower than versionCode gives 2, equal gives 1, and higher gives 3; an app that is not
        /// found also gives 3. Example: installed 5 and versionCode 7 gives 2. versionCode is
        /// parsed only when the app is found, so a non-numeric value throws only then.
        /// </summary>
        public string getApkStatus(string packname, string versionCode)
        {
            IAppManageService iAppManageService = QualaRix.Service.Factory.iAppManageService;
            AppDetail appDetail = iAppManageService.GetAppByPageName(packname);
            if (appDetail != null)
            {
                if (appDetail.CurrentVersionCode < int.Parse(versionCode))
                    return "2";
                else if (appDetail.CurrentVersionCode == int.Parse(versionCode))
                    return "1";
                else
                    return "3";
            }
            else
                return "3";
        }
    }
}
