/*
 * Runs the client's app task pipeline. Server app records, local APK paths and web links become
 * DownloadTask objects, which are downloaded through DownloadUtil, installed on the connected
 * phone through ADBManager, and then moved from the uncompleted list to the completed list. Each
 * task is held in two places: the shared lists reached through AppContext and
 * TaskCenterDataService, and TaskDetail rows in LocalDbHelper. Most status changes update both
 * places and then publish a TaskCenterEvent. Downloads are capped at AppConfig.LimitDownloadTasks
 * and installs run one at a time, and a finished download or install pulls in the next Waiting or
 * Prepare task.
 */
using Ionic.Zip;
using Microsoft.Practices.Prism.Events;
using CommonServiceLocator;
using Unity;
using QualaRix.Common;
using QualaRix.Common.ADB;
using QualaRix.IService;
using QualaRix.IService.DefineEvents;
using QualaRix.IService.TaskCenter;
using QualaRix.Model.Client;
using QualaRix.Model.Client.DefineEventArgs;
using QualaRix.DataService.TaskCenter;
using QualaRix.Service.Download;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Web;
using System.Text;
using QualaRix.Model.Server;
using QualaRix.Common.Tools;
using QualaRix.Model.Service;

namespace QualaRix.Service.TaskCenter
{
    /// <summary>
    /// A task's status moves from Waiting to Downloading (or Paused), then to Prepare once the file
    /// is complete, Setuping while ADB installs, and finally Installed or Error. Local manual tasks
    /// start directly at Prepare and never download.
    /// </summary>
    public class AppDownloadService : IService.TaskCenter.IAppDownloadService
    {
        /* ADB操作完成更新消息后，下载任务自动转成成功任务，需要使用lock保证
         * 以下方法不会被同时进入
         * */
        private static object addTaskLock = new object();
        /// <summary>
        /// Held while AppDownload counts the Downloading tasks and marks one as Downloading, so the
        /// limit check and the status change happen as one step for every caller that takes this
        /// lock.
        /// </summary>
        private static object downloadLock = new object();
        /// <summary>
        /// Serializes DownloadNextApp, so two downloads that stop at the same moment pick their
        /// next Waiting task one after the other rather than at once.
        /// </summary>
        private static object waitDownloadLock = new object();
        /// <summary>
        /// This lock belongs to the instance, unlike the static ones, so it only stops calls to
        /// AppSetup on the same AppDownloadService object from both claiming the single install
        /// slot.
        /// </summary>
        public object setupLock = new object();
        /// <summary>
        /// Serializes SetupNextApp. AppSetup marks the picked task Setuping while still inside this
        /// lock, so a second caller waiting here sees that status and does not start another
        /// install.
        /// </summary>
        private static object waitSetupLock = new object();
        /// <summary>
        /// Taken once per instance from the process current directory, which is not necessarily the
        /// executable folder. The icon, temp and default download folders are built by appending
        /// AppConfig paths to it.
        /// </summary>
        private string BaseDirectoryPath = Environment.CurrentDirectory;
        /// <summary>
        /// Scratch value that GetDownloadTaskDirPath rewrites on every call; no other method reads
        /// it.
        /// </summary>
        private string rootDirPath = string.Empty;

        /// <summary>
        /// 此类必须增加构造函数，项目在启动的时候调用实例化各项业务，才能实现下载任务监听
        /// </summary>
        public AppDownloadService()
        {
            // The task lists live on the shared AppContext, so only the first instance that finds
            // them null loads them from the local database; later instances reuse the same
            // collections.
            if (ServiceLocator.Current.GetInstance<AppContext>().UnCompleteTaskList == null)
            {
                // Rebuilds the uncompleted tasks and resets downloads and installs that were
                // interrupted; see GetDownloadTasksFromStorage.
                GetDownloadTasksFromStorage();
            }
            if (ServiceLocator.Current.GetInstance<AppContext>().CompleteTaskList == null)
            {
                GetCompleteTasksFromStorage();
            }
        }

        #region 添加下载任务

        /// <summary>
        /// 接口提供服务端应用信息对象，根据此对象添加下载任务
        /// </summary>
        /// <param name="app"></param>
        public void AddDownloadTask(AppDetail app, bool isNewApp = false)
        {
            // Builds the task on the calling thread, then runs the duplicate check, list insert,
            // storage save and download start inside a block queued on the UI dispatcher.
            // BeginInvoke only queues that block, so when the caller is the UI thread, AddHandler
            // at the end of this method runs first. The completion and size callbacks are
            // therefore attached by the time AppDownload hands them to DownloadUtil. Exceptions
            // raised before the block is queued are logged, not rethrown.
            try
            {
                string downloadUri = app.apkDownloadPath;

                // A missing or empty icon falls back to a packaged default image.
                if (app.IconLocation == null || app.IconLocation == string.Empty)
                {
                    app.IconLocation = "/QualaRix.Resources;component/Images/app/50.png";
                }
                //根据当前时间生成ID
                string id = DateTime.Now.ToString("yyyyMMddHHmmssffff");
                IDownloadService downloadService = DownloadUtil.Instance;
                var downloadTask = new DownloadTask();
                // An empty or whitespace URL stops here with a message box, and no task is stored
                // or listed.
                if (string.IsNullOrWhiteSpace(downloadUri))
                {
                    ServiceLocator.Current.GetInstance<IMessageBoxService>().Show("该应用下载地址为空", true);
                    return;
                }

                // StartWebAdd always passes true, so tasks from web links are NewApp. OldApp tasks
                // raise AppDownloadCompleteEvent when their download finishes.
                if (isNewApp)
                {
                    downloadTask._TaskSource = TaskSource.NewApp;
                }
                else
                {
                    downloadTask._TaskSource = TaskSource.OldApp;
                }

                // The Id is the creation time down to ten-thousandths of a second, so Ids sort in
                // creation order as strings and CompareDownloadTaskDesc can order by them. Two
                // tasks created within the same ten-thousandth of a second get the same Id.
                downloadTask.Id = id;
                downloadTask.AppName = app.appName;
                downloadTask.AppPkgName = app.packageName;
                downloadTask.AppICON = app.IconLocation;
                downloadTask.DownloadPercent = 0;
                downloadTask.VersionCode = app.currentVersionCode;
                // New tasks start as Waiting; AppDownload turns them into Downloading only if a
                // download slot is free.
                downloadTask.CurrentStatus = Common.TaskStatus.Waiting;
                string TaskExtension = ".apk.tmp";
                // The target is the download folder plus the sanitized name and a temporary
                // extension. For example, app name "A/B" at version 12 gives "ABv12.apk.tmp".
                // DownloadCompletedHandler strips the .tmp suffix when the download finishes.
                downloadTask.FileLocalPath = GetDownloadTaskDirPath(app.appName + "v" + app.currentVersionCode, TaskExtension);
                // A file already at this path, left by an earlier attempt at the same name and
                // version, sets DownloadPosition to its length. For example, 3,145,728 bytes on
                // disk give a position of 3,145,728.
                if (File.Exists(downloadTask.FileLocalPath))
                {
                    FileInfo fileinfo = new FileInfo(downloadTask.FileLocalPath);
                    downloadTask.DownloadPosition = fileinfo.Length;
                }
                else
                {
                    downloadTask.DownloadPosition = 0;
                }
                downloadTask.ServerUri = downloadUri;

                // The duplicate check and the insert into the shared list both run inside this
                // block on the UI thread, one queued block after another.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(() =>
                {

                    // A task counts as a duplicate when any uncompleted task, in any status, has
                    // the same server URL. The new task then only gets a message and is dropped.
                    if (ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask().Where(e => e.ServerUri == downloadUri).ToList().Count > 0)
                    {
                        ServiceLocator.Current.GetInstance<IMessageBoxService>().Show("该应用正在下载安装", true);
                        return;
                    }

                    // The task is listed before it is saved, and the save copies back its
                    // SequenceNumber, which delete and restart later use to find the row.
                    // AppDownload comes last, after the task is in the list, so once it is marked
                    // Downloading it counts against the limit for later calls.
                    ServiceLocator.Current.GetInstance<TaskCenterDataService>().AddUnCompleteTask(downloadTask);
                    PublishMessage(downloadTask, TaskCenterWorkType.Add);
                    AddDownloadTaskToStorage(downloadTask);
                    AppDownload(downloadTask);
                }));
                AddHandler(downloadTask);

            }
            catch (Exception ex)
            {
                LoggingHelper.Error("新增下载任务失败", ex, true);
            }
        }

        /// <summary>
        /// 根据本地路径，添加安装任务
        /// </summary>
        /// <param name="apkpath"></param>
        /// <param name="taskSource"></param>
        public void AddSetupTask(string apkpath, TaskSource taskSource)
        {
            // Handles two sources. LocalManual treats apkpath as a file on disk and queues it
            // straight for install, while Web treats it as a link and passes it to StartWebAdd.
            // Any other TaskSource does nothing. Exceptions thrown on the calling thread, for
            // example by the name slicing below, are logged.
            try
            {
                if (taskSource == TaskSource.LocalManual)
                {
                    var downloadTask = new DownloadTask();
                    downloadTask.Id = DateTime.Now.ToString("yyyyMMddHHmmssffff");//根据当前时间生成ID
                    downloadTask._TaskSource = taskSource;
                    downloadTask.FileLocalPath = apkpath;
                    // The icon file is named after the task Id inside the icons folder, which is
                    // created if missing. Until GetAPKICON writes that file, the task shows
                    // AppConfig.NO_ICON_LOCATION.
                    string iconName = BaseDirectoryPath + AppConfig.APPS_ICON_DIR + "\\" + downloadTask.Id + ".png";
                    if (!Directory.Exists(BaseDirectoryPath + AppConfig.APPS_ICON_DIR))
                    {
                        Directory.CreateDirectory(BaseDirectoryPath + AppConfig.APPS_ICON_DIR);
                    }
                    downloadTask.AppICON = AppConfig.NO_ICON_LOCATION;

                    // The name is the text between the last backslash and the last dot, so
                    // "...\Foo.apk" gives "Foo". If there is no dot after the last backslash, the
                    // length comes out negative, Substring throws, and the catch below logs it.
                    string AppName = apkpath.Substring(apkpath.LastIndexOf("\\") + 1, apkpath.LastIndexOf(".") - apkpath.LastIndexOf("\\") - 1);
                    downloadTask.AppName = AppName;
                    // Local files skip downloading: the task starts at Prepare with 100 percent.
                    // When the file exists, its length fills the position, AppSize and the size
                    // text.
                    downloadTask.CurrentStatus = Common.TaskStatus.Prepare;
                    downloadTask.DownloadPercent = 100;
                    FileInfo fileinfo = new FileInfo(apkpath);
                    if (fileinfo.Exists)
                    {
                        downloadTask.DownloadPosition = fileinfo.Length;
                        downloadTask.AppSize = fileinfo.Length;
                        downloadTask.DownloadSize = ConvertSize.ByteToMB(fileinfo.Length, 1) + "";
                    }
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(() =>
                     {
                         // A task with the same local path already in the list triggers a message.
                         // If that task is in Prepare or Error, SetupNextApp nudges the install
                         // queue and nothing new is added. In any other status the code carries on
                         // and adds this task as well.
                         if (ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask().Where(ele => ele.FileLocalPath == apkpath).ToList().Count > 0)
                         {
                             ServiceLocator.Current.GetInstance<IMessageBoxService>().Show("该应用已经在任务列表中", true);
                             var taskDetail = ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask().Where(ele => ele.FileLocalPath == apkpath).FirstOrDefault();
                             if (taskDetail.CurrentStatus == Common.TaskStatus.Prepare || taskDetail.CurrentStatus == Common.TaskStatus.Error)
                             {
                                 SetupNextApp();
                                 return;
                             }
                         }
                         // Unlike AddDownloadTask, this saves before listing, so the listed task
                         // already has its SequenceNumber. The icon extraction may finish later,
                         // and when it does it updates AppICON on the listed task.
                         AddDownloadTaskToStorage(downloadTask);
                         ServiceLocator.Current.GetInstance<TaskCenterDataService>().AddUnCompleteTask(downloadTask);
                         PublishMessage(downloadTask, TaskCenterWorkType.Add);
                         GetAPKICON(downloadTask.Id, apkpath, iconName);
                         // Installs at once if the phone is connected and no other task is
                         // Setuping. If another task is installing, this task waits at Prepare for
                         // SetupNextApp; if the phone is not connected, it becomes Error.
                         AppSetup(downloadTask);
                     }));
                }
                else if (taskSource == TaskSource.Web)
                {
                    StartWebAdd(apkpath);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.Error("新增安装任务失败", ex, true);
            }

        }


        /// <summary>
        /// Parses a link made of the scheme prefix, the APK URL, a '#', and key=value pairs joined
        /// by '&amp;'. For example,
        /// "&lt;url&gt;#name=abc&amp;icon=x&amp;filename=pkg.apk&amp;vcode=3" gives app name ABC,
        /// package name pkg and version code 3.
        /// </summary>
        private void StartWebAdd(string apkpath)
        {
            try
            {
                string urlInfo = apkpath.Replace("qualarix://", "");
                string apkUrl = string.Empty;
                string AppName = string.Empty;
                string AppIcon = string.Empty;
                string fileName = string.Empty;
                string versionCode = string.Empty;
                string[] infos = urlInfo.Split('#');
                // Only a link with exactly one '#' is used; any other link is ignored without a
                // message.
                if (infos.Length == 2)
                {
                    Dictionary<string, string> paras = new Dictionary<string, string>();
                    string[] paraStrs = infos[1].Split('&');
                    foreach (string paraStr in paraStrs)
                    {
                        // A pair is kept only when it splits into exactly two parts, so a value
                        // that itself contains '=' is dropped. A repeated key makes Dictionary.Add
                        // throw, and the catch below logs it.
                        string[] t = paraStr.Split('=');
                        if(t.Length == 2) paras.Add(t[0].Trim(), t[1]);
                    }
                    apkUrl = infos[0];
                    // The keys name, icon, filename and vcode must all be present, otherwise the
                    // indexer throws and the link is only logged. The name is uppercased and then
                    // URL-decoded as UTF-8.
                    AppName = HttpUtility.UrlDecode((paras["name"].ToUpper()), Encoding.UTF8);
                    AppIcon = paras["icon"];
                    // The file name without ".apk" is used as the package name.
                    fileName = paras["filename"].Replace(".apk", "");
                    versionCode = paras["vcode"];
                    AppDetail app = new AppDetail();
                    app.appName = AppName.Trim();
                    app.apkDownloadPath = apkUrl;
                    app.IconLocation = AppIcon;
                    app.packageName = fileName;
                    // An empty vcode becomes 0; a non-numeric vcode makes int.Parse throw, and the
                    // exception is logged.
                    if (String.IsNullOrEmpty(versionCode))
                    {
                        versionCode = "0";
                    }
                    app.currentVersionCode = int.Parse(versionCode);
                    bool isNewApp = true;
                    // The download is added through the instance that ServiceLocator resolves, and
                    // links are always treated as new apps.
                    IService.TaskCenter.IAppDownloadService downloadService = ServiceLocator.Current.GetInstance<AppDownloadService>();
                    downloadService.AddDownloadTask(app, isNewApp);
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.Error(ex.Message + "\r\n", null, true);
            }
        }

        #endregion 添加下载任务

        /// <summary>
        /// 重新开始下载任务
        /// </summary>
        /// <param name="srcDownloadTask"></param>
        public void RestartDownloadTask(DownloadTask srcDownloadTask)
        {
            // Looks up the listed task by SequenceNumber, so the object passed in need not be the
            // listed one; all later changes go to the listed instance. What happens depends on
            // status. Complete downloads again; Error reinstalls if the file still exists,
            // otherwise downloads again if there is a server URL. Waiting and Prepare nudge the
            // queues, and Paused resumes.
            var downloadTask = ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask()
                .Where(ele => ele.SequenceNumber == srcDownloadTask.SequenceNumber).FirstOrDefault();
            if (downloadTask != null)
            {
                // For a Complete task the old file is deleted first, so nothing remains at
                // FileLocalPath. The task then goes back to Waiting and is offered to AppDownload.
                if (downloadTask.CurrentStatus == Common.TaskStatus.Complete)
                {
                    if (File.Exists(downloadTask.FileLocalPath))
                    {
                        File.Delete(downloadTask.FileLocalPath);
                    }
                    downloadTask.CurrentStatus = Common.TaskStatus.Waiting;
                    AddDownloadTaskToStorage(downloadTask);
                    // This block appears in several methods. It copies the new status onto the
                    // task with the same Id in the shared list, refreshes TaskStatusName from the
                    // enum description and recalculates the button flags. Here downloadTask
                    // already comes from the list, so it updates that same object. Where a caller
                    // passes another instance with the same Id, this block is what carries the
                    // change over.
                    if (ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask().Where(ele => ele.Id == downloadTask.Id).ToList().Count > 0)
                    {
                        ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask().Where(ele => ele.Id == downloadTask.Id).FirstOrDefault().CurrentStatus = downloadTask.CurrentStatus;
                        ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask().Where(ele => ele.Id == downloadTask.Id).FirstOrDefault().TaskStatusName
                                = EnumService.GetDescription(ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask().Where(ele => ele.Id == downloadTask.Id).FirstOrDefault().CurrentStatus);
                        TaskButtonState(ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask().Where(ele => ele.Id == downloadTask.Id).FirstOrDefault());
                    }
                    AppDownload(downloadTask);
                }
                else if (downloadTask.CurrentStatus == Common.TaskStatus.Error)
                {
                    // An Error task whose file still exists is retried as an install, not as a
                    // download.
                    if (File.Exists(downloadTask.FileLocalPath))
                    {
                        downloadTask.CurrentStatus = Common.TaskStatus.Prepare;
                        AddDownloadTaskToStorage(downloadTask);
                        if (ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask().Where(ele => ele.Id == downloadTask.Id).ToList().Count > 0)
                        {
                            ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask().Where(ele => ele.Id == downloadTask.Id).FirstOrDefault().CurrentStatus = downloadTask.CurrentStatus;
                            ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask().Where(ele => ele.Id == downloadTask.Id).FirstOrDefault().TaskStatusName
                                = EnumService.GetDescription(ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask().Where(ele => ele.Id == downloadTask.Id).FirstOrDefault().CurrentStatus);
                            TaskButtonState(ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask().Where(ele => ele.Id == downloadTask.Id).FirstOrDefault());
                        }
                        AppSetup(downloadTask);
                        return;
                    }
                    else if (downloadTask.ServerUri != null)
                    {
                        // Without a file but with a server URL, the task is downloaded again. An
                        // Error task with neither a file nor a URL is left unchanged.
                        downloadTask.CurrentStatus = Common.TaskStatus.Waiting;

                        AddDownloadTaskToStorage(downloadTask);
                        if (ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask().Where(ele => ele.Id == downloadTask.Id).ToList().Count > 0)
                        {
                            ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask().Where(ele => ele.Id == downloadTask.Id).FirstOrDefault().CurrentStatus = downloadTask.CurrentStatus;
                            ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask().Where(ele => ele.Id == downloadTask.Id).FirstOrDefault().TaskStatusName
                                = EnumService.GetDescription(ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask().Where(ele => ele.Id == downloadTask.Id).FirstOrDefault().CurrentStatus);
                            TaskButtonState(ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask().Where(ele => ele.Id == downloadTask.Id).FirstOrDefault());
                        }
                        AppDownload(downloadTask);
                        return;
                    }
                }
                else
                {
                    // Waiting and Prepare do not necessarily restart this task. DownloadNextApp
                    // and SetupNextApp pick the last Waiting or Prepare task in list order, which
                    // may be a different one.
                    if (downloadTask.CurrentStatus == Common.TaskStatus.Waiting)
                    {
                        DownloadNextApp();
                    }
                    else if (downloadTask.CurrentStatus == Common.TaskStatus.Prepare)
                    {
                        SetupNextApp();
                    }
                    else if ((downloadTask.CurrentStatus == Common.TaskStatus.Paused))
                    {
                        ResumeDownloadTask(downloadTask);
                        return;
                    }

                }
            }
        }

        /// <summary>
        /// 暂停处于正在下载的任务
        /// </summary>
        /// <param name="downloadTask"></param>
        public void PauseDownloadTask(DownloadTask downloadTask)
        {
            // Stops the transfer in DownloadUtil, marks the task Paused, saves it and syncs the
            // listed copy by Id. It then calls DownloadNextApp, because pausing releases a
            // Downloading slot.
            var _downloadUtil = DownloadUtil.Instance;
            _downloadUtil.PauseDownload(downloadTask.Id, downloadTask.FileLocalPath);
            downloadTask.CurrentStatus = Common.TaskStatus.Paused;
            AddDownloadTaskToStorage(downloadTask);
            if (ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask().Where(ele => ele.Id == downloadTask.Id).ToList().Count > 0)
            {
                ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask().Where(ele => ele.Id == downloadTask.Id).FirstOrDefault().CurrentStatus = downloadTask.CurrentStatus;
                ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask().Where(ele => ele.Id == downloadTask.Id).FirstOrDefault().TaskStatusName
                    = EnumService.GetDescription(ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask().Where(ele => ele.Id == downloadTask.Id).FirstOrDefault().CurrentStatus);
                TaskButtonState(ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask().Where(ele => ele.Id == downloadTask.Id).FirstOrDefault());
            }
            DownloadNextApp();
        }

        /// <summary>
        /// 继续已暂停任务
        /// </summary>
        /// <param name="downloadTask"></param>
        public void ResumeDownloadTask(DownloadTask downloadTask)
        {
            // A task already at Prepare has a complete file, so resuming it means installing it.
            // Any other status goes back to Waiting and is offered to AppDownload. If the limit is
            // reached, the task stays Waiting until DownloadNextApp picks it.
            if (downloadTask.CurrentStatus != Common.TaskStatus.Prepare)
            {
                downloadTask.CurrentStatus = Common.TaskStatus.Waiting;

                AddDownloadTaskToStorage(downloadTask);
                if (ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask().Where(ele => ele.Id == downloadTask.Id).ToList().Count > 0)
                {
                    ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask().Where(ele => ele.Id == downloadTask.Id).FirstOrDefault().CurrentStatus = downloadTask.CurrentStatus;
                    ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask().Where(ele => ele.Id == downloadTask.Id).FirstOrDefault().TaskStatusName
                        = EnumService.GetDescription(ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask().Where(ele => ele.Id == downloadTask.Id).FirstOrDefault().CurrentStatus);
                    TaskButtonState(ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask().Where(ele => ele.Id == downloadTask.Id).FirstOrDefault());
                }
                AppDownload(downloadTask);
            }
            else
            {
                AppSetup(downloadTask);
            }
        }

        /// <summary>
        /// 删除一个下载中或已暂停下载任务
        /// </summary>
        /// <param name="downloadTask"></param>
        public bool DeleteDownloadTask(DownloadTask downloadTask)
        {
            // Removes a task in this order: from DownloadUtil (given the Id and file path), from
            // storage, then from the shared list. The Delete event is published and true returned
            // only when the removal from the list succeeds. If the task was Downloading, its slot
            // is freed and the next Waiting task is started.
            bool isSuccess = false;
            IDownloadService _downUtil = DownloadUtil.Instance;
            _downUtil.DeleteDownload(downloadTask.Id, downloadTask.FileLocalPath);
            DeleteDownloadTaskFromStorage(downloadTask);

            if (ServiceLocator.Current.GetInstance<TaskCenterDataService>().DeleteUnCompleteTask(downloadTask))
            {
                PublishMessage(downloadTask, TaskCenterWorkType.Delete);
                isSuccess = true;
            }
            if (downloadTask.CurrentStatus == Common.TaskStatus.Downloading)
            {
                DownloadNextApp();
            }
            return isSuccess;
        }

        /// <summary>
        /// 删除已完成下载任务
        /// </summary>
        /// <param name="downloadTask"></param>
        public bool DeleteCompleteTask(DownloadTask downloadTask)
        {
            // Deletes the database row that is Installed and has the same SequenceNumber, then
            // removes the task from the completed list. The Delete event is sent with isComplete
            // set to true. The installed APK file is not touched.
            bool isSuccess = false;

            List<TaskDetail> list = LocalDbHelper.GetList<TaskDetail>();
            TaskDetail task = list.Where(ele => ele.CurrentStatus == Common.TaskStatus.Installed && ele.SequenceNumber == downloadTask.SequenceNumber).FirstOrDefault();
            if (task != null)
            {
                LocalDbHelper.Delete<TaskDetail>(task);
            }

            if (ServiceLocator.Current.GetInstance<TaskCenterDataService>().DeleteCompleteTask(downloadTask))
            {
                PublishMessage(downloadTask, TaskCenterWorkType.Delete, true);
                isSuccess = true;
            }

            return isSuccess;
        }

        /*
         *************************通过LocalDBHelper的现有方法保存数据到客户端本地*************************
         */

        /// <summary>
        /// 将下载任务保存到本地
        /// </summary>
        /// <returns></returns>
        private bool AddDownloadTaskToStorage(DownloadTask download)
        {
            // Saves a TaskDetail snapshot and treats a Save result of -1 as failure. A task whose
            // SequenceNumber is still 0 takes the SequenceNumber found on the TaskDetail after
            // Save. Later saves carry that number, and deletes and restarts look rows up by it.
            TaskDetail task = TaskConvet(download);
            bool isSuccess = LocalDbHelper.Save(task) != -1;
            if (download.SequenceNumber == 0)
                download.SequenceNumber = task.SequenceNumber;

            return isSuccess;
        }

        /// <summary>
        /// Copies only the persisted fields. DownloadPosition, AppDownloadSpeed, DownloadSize and
        /// the UI flags are not copied, so a reload recomputes the position from the file length
        /// and the size text from AppSize. A null input gives an empty TaskDetail.
        /// </summary>
        private TaskDetail TaskConvet(DownloadTask download)
        {
            TaskDetail task = new TaskDetail();
            if (download != null)
            {
                task.SequenceNumber = download.SequenceNumber;
                task.Id = download.Id;
                task.CurrentStatus = download.CurrentStatus;
                task.FileLocalPath = download.FileLocalPath;
                task.AppPkgName = download.AppPkgName;
                task.AppSize = download.AppSize;
                task.AppName = download.AppName;
                task.ServerUri = download.ServerUri;
                task.AppICON = download.AppICON;
                task.DownloadPercent = download.DownloadPercent;
                task.CompleteTime = download.CompleteTime;
                task._TaskSource = download._TaskSource;
                task.VersionCode = download.VersionCode;
            }
            return task;
        }

        /// <summary>
        /// 将下载任务从本地删除
        /// </summary>
        /// <returns></returns>
        private bool DeleteDownloadTaskFromStorage(DownloadTask download)
        {
            // Reads a fresh list of rows, finds the row by SequenceNumber, deletes it and may also
            // delete the local file. Returns false when no row has that SequenceNumber.
            List<TaskDetail> tasks = LocalDbHelper.GetList<TaskDetail>();
            bool isSuccess = false;
            if (tasks != null)
            {
                TaskDetail task = tasks.FirstOrDefault(ele => ele.SequenceNumber == download.SequenceNumber);
                if (task != null)
                {
                    if (tasks.Remove(task))
                    {
                        LocalDbHelper.Delete<TaskDetail>(task);
                        isSuccess = true;
                    }
                    // The file decision uses the stored status, not the in-memory one. Files of
                    // rows in Prepare, Setuping or Error are kept. For any other status, such as a
                    // partial .tmp download, the file is deleted and any error from the delete is
                    // swallowed.
                    if ((task.CurrentStatus != Common.TaskStatus.Prepare) && (task.CurrentStatus != Common.TaskStatus.Setuping)
                        && (task.CurrentStatus != Common.TaskStatus.Error))
                    {
                        if (File.Exists(task.FileLocalPath))
                        {
                            try
                            {
                                File.Delete(task.FileLocalPath);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }

            return isSuccess;
        }

        /// <summary>
        /// 获取下载应用程序的所在目录的路径(PC端)
        /// </summary>
        /// <returns></returns>
        private string GetDownloadTaskDirPath(string fileName, string fileExtension)
        {
            // Uses the first SettingsInfo row's FileSavePath when it is set. Otherwise it falls
            // back to the base directory plus AppConfig.DOAWLOAD_APPS_DIR and creates that folder
            // if needed. A configured folder is used as it is and is not created here.
            rootDirPath = string.Empty;
            List<SettingsInfo> settings = LocalDbHelper.GetList<SettingsInfo>();
            if (settings.Count > 0 && settings[0].FileSavePath != string.Empty)
            {
                rootDirPath = settings[0].FileSavePath;
            }
            if (rootDirPath == string.Empty)
            {
                rootDirPath = BaseDirectoryPath + AppConfig.DOAWLOAD_APPS_DIR;
                if (!Directory.Exists(rootDirPath))
                {
                    Directory.CreateDirectory(rootDirPath);
                }
            }
            // Only the characters listed here are removed from the name; the extension is appended
            // afterwards unchanged.
            fileName = fileName.Replace(":", "").Replace("/", "").Replace("\\", "").Replace("|", "").Replace("*", "").
                Replace("?", "").Replace("<", "").Replace(">", "").Replace("\"", "");//替换Windows的非法文件名字符
            return rootDirPath + "\\" + fileName + fileExtension;
        }

        #region 展示

        /// <summary>
        /// 获取下载任务列表
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<DownloadTask> GetDownloadTasks()
        {
            // Returns the shared collection itself, so the caller sees, and can change, the same
            // list the rest of this class works on.
            var result = ServiceLocator.Current.GetInstance<AppContext>().UnCompleteTaskList;
            return result;
        }

        /// <summary>
        /// 从本地数据库中获取下载任务
        /// </summary>
        private void GetDownloadTasksFromStorage()
        {
            // Turns each stored row that is not Installed into a DownloadTask and resets states
            // that cannot carry over a restart. It then rebuilds progress from the files on disk
            // and attaches the callbacks. The result is stored as AppContext.UnCompleteTaskList,
            // sorted newest Id first.
            List<DownloadTask> downloadResult = new List<DownloadTask>();
            var tasks = LocalDbHelper.GetList<TaskDetail>().Where(ele => ele.CurrentStatus != Common.TaskStatus.Installed).ToList<TaskDetail>();
            if (tasks != null)
            {

                foreach (TaskDetail task in tasks)
                {
                    var download = new DownloadTask();

                    download.SequenceNumber = task.SequenceNumber;
                    download.FileLocalPath = task.FileLocalPath;
                    download.AppPkgName = task.AppPkgName;
                    download.AppSize = task.AppSize;
                    download.AppName = task.AppName;
                    download.ServerUri = task.ServerUri;
                    download.AppDownloadSpeed = task.AppDownloadSpeed;
                    download.DownloadPosition = task.DownloadPosition;
                    download.DownloadPercent = task.DownloadPercent;
                    download.AppICON = task.AppICON; 
                    download.CompleteTime = task.CompleteTime;
                    download._TaskSource = task._TaskSource;
                    download.Id = task.Id;
                    download.VersionCode = task.VersionCode;

                    // After a reload no transfer or install is running, so Downloading becomes
                    // Waiting and Setuping becomes Prepare. Both can then be picked again by
                    // DownloadNextApp or SetupNextApp.
                    if (task.CurrentStatus == Common.TaskStatus.Downloading)
                    {
                        download.CurrentStatus = Common.TaskStatus.Waiting;
                    }
                    else
                    {
                        if (task.CurrentStatus == Common.TaskStatus.Setuping)
                        {
                            download.CurrentStatus = Common.TaskStatus.Prepare;
                        }
                        else
                        {
                            download.CurrentStatus = task.CurrentStatus;
                        }
                    }
                    TaskButtonState(download);

                    // Progress is recomputed only for download-phase statuses, and only when
                    // AppSize is known; GetAppSizeEvent saves AppSize once it arrives. For
                    // example, a 5,242,880-byte file for a 20,971,520-byte app gives position
                    // 5,242,880 and percent 25. A missing file resets the position to 0.
                    if (download.CurrentStatus == Common.TaskStatus.Waiting || download.CurrentStatus == Common.TaskStatus.Paused
                          || download.CurrentStatus == Common.TaskStatus.Downloading || download.CurrentStatus == Common.TaskStatus.Complete)
                    {
                        if (download.AppSize > 0)
                        {
                            FileInfo fileinfo = new FileInfo(download.FileLocalPath);

                            if (fileinfo.Exists)
                                download.DownloadPosition = fileinfo.Length;
                            else
                                download.DownloadPosition = 0;
                            fileinfo = null;
                            download.DownloadPercent = Math.Round(((download.DownloadPosition * 100) / task.AppSize), 0);
                            download.DownloadSize = ConvertSize.ByteToMB((long)download.DownloadPosition, 1) + "/" + ConvertSize.ByteToMB(task.AppSize, 1);
                        }
                    }
                    else
                    {
                        // For any other status, the total-size text is set when the status's
                        // decimal number, compared as text rather than as a number, sorts at or
                        // after the number for Prepare.
                        string statusValue = ((Common.TaskStatus)download.CurrentStatus).ToString("D");
                        string serialValue = Common.TaskStatus.Prepare.ToString("D");
                        if (statusValue.CompareTo(serialValue) >= 0)
                        {
                            download.DownloadSize = ConvertSize.ByteToMB(task.AppSize, 1) + "";
                        }
                    }
                    AddHandler(download);
                    // Inserting at the front reverses the stored order, but the Sort below sets
                    // the final order anyway.
                    downloadResult.Insert(0, download);

                }

            }
            downloadResult.Sort(CompareDownloadTaskDesc);
            ServiceLocator.Current.GetInstance<AppContext>().UnCompleteTaskList = new ObservableCollection<DownloadTask>(downloadResult);
        }

        /// <summary>
        /// Loads only Installed rows into AppContext.CompleteTaskList, newest CompleteTime first.
        /// These tasks get no callbacks and no button state, and their DownloadSize shows the total
        /// app size.
        /// </summary>
        private void GetCompleteTasksFromStorage()
        {
            List<DownloadTask> downloadResult = new List<DownloadTask>();
            var tasks = LocalDbHelper.GetList<TaskDetail>().Where(ele => ele.CurrentStatus == Common.TaskStatus.Installed).ToList<TaskDetail>();
            if (tasks != null)
            {
                foreach (TaskDetail task in tasks)
                {
                    var download = new DownloadTask();
                    download.SequenceNumber = task.SequenceNumber;
                    download.Id = task.Id;
                    download.CurrentStatus = task.CurrentStatus;
                    download.FileLocalPath = task.FileLocalPath;
                    download.AppPkgName = task.AppPkgName;
                    download.AppSize = task.AppSize;
                    download.AppName = task.AppName;
                    download.ServerUri = task.ServerUri;
                    download.AppDownloadSpeed = task.AppDownloadSpeed;
                    download.DownloadPosition = task.DownloadPosition;
                    download.DownloadPercent = task.DownloadPercent;
                    download._TaskSource = task._TaskSource;
                    download.AppICON = task.AppICON; 
                    download.DownloadSize = ConvertSize.ByteToMB(task.AppSize, 1) + "";
                    download.CompleteTime = task.CompleteTime;
                    downloadResult.Insert(0, download);
                }
            }
            downloadResult.Sort(CompareCompleteTime);
            ServiceLocator.Current.GetInstance<AppContext>().CompleteTaskList = new ObservableCollection<DownloadTask>(downloadResult);
        }

        /// <summary>
        /// 获取安装完成任务列表
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<DownloadTask> GetCompleteTasks()
        {
            return ServiceLocator.Current.GetInstance<AppContext>().CompleteTaskList;
        }

        #endregion 展示

        #region 下载进度改变触发事件

        /// <summary>
        /// 下载进度改变
        /// </summary>
        /// <param name="percent"></param>
        private void DownloadProgressChanged(DownloadTask downloadTask, double percent)
        {
            //控制显示的下载进度
            downloadTask.DownloadPercent = percent;
            // Each progress, speed or size change publishes an Update event with a fresh snapshot.
            // None of these three values is saved to storage.
            PublishMessage(downloadTask, TaskCenterWorkType.Update);
        }

        /// <summary>
        /// 下载速度改变
        /// </summary>
        /// <param name="speed"></param>
        private void DownloadSpeedChanged(DownloadTask downloadTask, string speed)
        {
            //控制显示速度
            downloadTask.AppDownloadSpeed = speed;
            PublishMessage(downloadTask, TaskCenterWorkType.Update);
        }

        /// <summary>
        /// 下载大小改变
        /// </summary>
        /// <param name="size"></param>
        private void DownloadSizeChanged(DownloadTask downloadTask, string size)
        {
            downloadTask.DownloadSize = size;
            PublishMessage(downloadTask, TaskCenterWorkType.Update);
        }

        /// <summary>
        /// Unlike the other progress values, the total size is saved immediately. A reload needs
        /// AppSize above zero to recompute the percent from a partial file.
        /// </summary>
        private void GetAppSizeEvent(DownloadTask downloadTask, long size)
        {
            downloadTask.AppSize = size;
            AddDownloadTaskToStorage(downloadTask);
        }

        /// <summary>
        /// 触发文件下载完成事件
        /// </summary>
        /// <param name="downloadTask"></param>
        private void DownloadCompletedHandler(DownloadTask downloadTask)
        {
            // Runs from the completion callback attached in AddHandler. It marks the task Prepare
            // at 100 percent, renames the .tmp file to its final name, then saves the task and
            // syncs the listed copy. After that it signals completion for OldApp tasks, starts the
            // next download and only then tries to install.
            downloadTask.DownloadPercent = 100;

            downloadTask.CurrentStatus = Common.TaskStatus.Prepare;
            downloadTask.AppDownloadSpeed = string.Empty;
            // Cutting at the last ".tmp" turns "ABv12.apk.tmp" into "ABv12.apk". A file that
            // already has the final name is deleted first because File.Move does not overwrite. If
            // the .tmp file is missing, only the path changes.
            if (downloadTask.FileLocalPath.LastIndexOf(".tmp") >= 0)
            {
                string destFileName = downloadTask.FileLocalPath.Substring(0, downloadTask.FileLocalPath.LastIndexOf(".tmp"));
                if (File.Exists(destFileName))
                {
                    File.Delete(destFileName);
                }
                if (File.Exists(downloadTask.FileLocalPath))
                {
                    File.Move(downloadTask.FileLocalPath, destFileName);
                }
                downloadTask.FileLocalPath = destFileName;
            }
            AddDownloadTaskToStorage(downloadTask);
            if (ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask().Where(ele => ele.Id == downloadTask.Id).ToList().Count > 0)
            {
                ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask().Where(ele => ele.Id == downloadTask.Id).FirstOrDefault().CurrentStatus = downloadTask.CurrentStatus;
                ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask().Where(ele => ele.Id == downloadTask.Id).FirstOrDefault().TaskStatusName
                    = EnumService.GetDescription(ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask().Where(ele => ele.Id == downloadTask.Id).FirstOrDefault().CurrentStatus);
                TaskButtonState(ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask().Where(ele => ele.Id == downloadTask.Id).FirstOrDefault());
            }
            // Only OldApp tasks publish AppDownloadCompleteEvent, with DownloadCompleted set to
            // true.
            if (downloadTask._TaskSource == TaskSource.OldApp)
            {
                AppDownloadCompleteEventArgs appDownloadCompleteEventArgs = new AppDownloadCompleteEventArgs();
                appDownloadCompleteEventArgs.DownloadCompleted = true;
                IEventAggregator eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
                eventAggregator.GetEvent<AppDownloadCompleteEvent>().Publish(appDownloadCompleteEventArgs);
            }
            // This task is no longer Downloading, so DownloadNextApp can fill the freed slot
            // first. AppSetup afterwards does nothing for now if another task is Setuping.
            DownloadNextApp();
            AppSetup(downloadTask);

        }

        /// <summary>
        /// 添加处理事件
        /// </summary>
        /// <param name="downloadTask"></param>
        private void AddHandler(DownloadTask downloadTask)
        {
            // Sets only the completion and total-size callbacks. The closures capture this exact
            // DownloadTask, so the handlers update it even if other objects share its Id. Calling
            // this again replaces the earlier delegates.
            downloadTask.DownloadCompletedEvent = () =>
            {
                DownloadCompletedHandler(downloadTask);
            };
            downloadTask.GetAppSizeEvent = (size) =>
            {
                GetAppSizeEvent(downloadTask, size);
            };
        }

        #endregion 下载进度改变触发事件

        /// <summary>
        /// 返回下载队列中记录的数量
        /// </summary>
        /// <returns></returns>
        public int GetUnCompleteTaskCount()
        {
            int unCompleteTask = 0;
            // Counts every uncompleted task in the data service list, whatever its status,
            // including Prepare and Error.
            unCompleteTask = ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask().Count;
            return unCompleteTask;
        }

        private int CompareDownloadTaskDesc(DownloadTask a, DownloadTask b)
        {
            // The arguments are swapped to sort in descending order. Ids are creation timestamps,
            // so newer tasks come first.
            return string.Compare(b.Id, a.Id);
        }

        private int CompareCompleteTime(DownloadTask a, DownloadTask b)
        {
            // CompleteTime is written as year-month-day hour:minute, so string order matches time
            // order, and the swapped arguments put the latest install first. List.Sort does not
            // keep a fixed order for installs finished in the same minute.
            return string.Compare(b.CompleteTime, a.CompleteTime);
        }

        /// <summary>
        /// Maps the status to the enable and visibility flags the task list binds to. Pause stays
        /// collapsed in every case. Paused does not set RestartEnable, so that flag keeps the value
        /// it had in the previous state.
        /// </summary>
        public void TaskButtonState(DownloadTask downloadTask)
        {
            switch (downloadTask.CurrentStatus)
            {
                case Common.TaskStatus.Waiting:
                    downloadTask.CheckEnable = true;
                    downloadTask.ResumeVisiable = Visibility.Collapsed;
                    downloadTask.PauseEnable = false;
                    downloadTask.PauseVisiable = Visibility.Collapsed;
                    downloadTask.DeleteEnable = true;
                    downloadTask.DeleteVisiable = Visibility.Visible;
                    downloadTask.RestartEnable = true;
                    downloadTask.RestartVisiable = Visibility.Visible;
                    break;

                case Common.TaskStatus.Downloading:
                    downloadTask.CheckEnable = true;
                    downloadTask.ResumeVisiable = Visibility.Collapsed;
                    downloadTask.PauseEnable = true;
                    downloadTask.PauseVisiable = Visibility.Collapsed;
                    downloadTask.DeleteEnable = true;
                    downloadTask.DeleteVisiable = Visibility.Visible;
                    downloadTask.RestartEnable = false;
                    downloadTask.RestartVisiable = Visibility.Visible;
                    break;

                case Common.TaskStatus.Paused:
                    downloadTask.CheckEnable = true;
                    downloadTask.ResumeVisiable = Visibility.Visible;
                    downloadTask.PauseEnable = true;
                    downloadTask.PauseVisiable = Visibility.Collapsed;
                    downloadTask.DeleteEnable = true;
                    downloadTask.DeleteVisiable = Visibility.Visible;

                    downloadTask.RestartVisiable = Visibility.Collapsed;
                    break;

                case Common.TaskStatus.Complete:
                    downloadTask.CheckEnable = true;
                    downloadTask.ResumeVisiable = Visibility.Collapsed;
                    downloadTask.PauseEnable = false;
                    downloadTask.PauseVisiable = Visibility.Collapsed;
                    downloadTask.DeleteEnable = true;
                    downloadTask.DeleteVisiable = Visibility.Visible;
                    downloadTask.RestartEnable = true;
                    downloadTask.RestartVisiable = Visibility.Visible;
                    break;

                case Common.TaskStatus.Prepare:
                    downloadTask.CheckEnable = true;
                    downloadTask.ResumeVisiable = Visibility.Collapsed;
                    downloadTask.PauseEnable = true;
                    downloadTask.PauseVisiable = Visibility.Collapsed;
                    downloadTask.DeleteEnable = true;
                    downloadTask.DeleteVisiable = Visibility.Visible;
                    downloadTask.RestartEnable = true;
                    downloadTask.RestartVisiable = Visibility.Visible;
                    break;

                // While installing, the task cannot be checked, deleted, paused or restarted, and
                // any existing check mark is cleared.
                case Common.TaskStatus.Setuping:
                    downloadTask.CheckEnable = false;
                    downloadTask.IsChecked = false;
                    downloadTask.ResumeVisiable = Visibility.Collapsed;
                    downloadTask.PauseEnable = false;
                    downloadTask.PauseVisiable = Visibility.Collapsed;
                    downloadTask.DeleteEnable = false;
                    downloadTask.DeleteVisiable = Visibility.Visible;
                    downloadTask.RestartEnable = false;
                    downloadTask.RestartVisiable = Visibility.Visible;
                    break;

                case Common.TaskStatus.Error:
                    downloadTask.CheckEnable = true;
                    downloadTask.ResumeVisiable = Visibility.Collapsed;
                    downloadTask.PauseEnable = false;
                    downloadTask.PauseVisiable = Visibility.Collapsed;
                    downloadTask.DeleteEnable = true;
                    downloadTask.DeleteVisiable = Visibility.Visible;
                    downloadTask.RestartEnable = true;
                    downloadTask.RestartVisiable = Visibility.Visible;
                    break;

                // Installed tasks can only be viewed; every action is disabled.
                case Common.TaskStatus.Installed:
                    downloadTask.CheckEnable = false;
                    downloadTask.ResumeVisiable = Visibility.Collapsed;
                    downloadTask.PauseEnable = false;
                    downloadTask.PauseVisiable = Visibility.Collapsed;
                    downloadTask.DeleteEnable = false;
                    downloadTask.DeleteVisiable = Visibility.Visible;
                    downloadTask.RestartEnable = false;
                    downloadTask.RestartVisiable = Visibility.Visible;
                    break;

                // Any status not listed above can be deleted but not restarted.
                default:
                    downloadTask.CheckEnable = true;
                    downloadTask.ResumeVisiable = Visibility.Collapsed;
                    downloadTask.PauseEnable = false;
                    downloadTask.PauseVisiable = Visibility.Collapsed;
                    downloadTask.DeleteEnable = true;
                    downloadTask.DeleteVisiable = Visibility.Visible;
                    downloadTask.RestartEnable = false;
                    downloadTask.RestartVisiable = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// 获取apk图表
        /// </summary>
        /// <param name="apkFullName"></param>
        private void GetAPKICON(string downloadTaskID, string apkFullName, string iconName)
        {
            // Writes the APK's icon to iconName and points AppICON of the task with this Id at it.
            // The uncompleted list is searched first, then the completed one, so the update still
            // lands if the task has moved by then. Nothing happens if the APK file is missing, and
            // errors are logged.
            if (File.Exists(apkFullName))
            {
                try
                {
                    // With Java available, ApkInfo parses the package asynchronously and the
                    // callback does the rest. The outer try only covers starting the parse, which
                    // is why the callback has its own try.
                    if (Sys.isJavaInstalled())
                    {
                        ApkInfo mApkInfo = new ApkInfo();
                        mApkInfo.parseApkAsync(apkFullName, delegate(bool T) {
                            try
                            {
                                mApkInfo.bind();
                                if (mApkInfo.AppIcon != null)
                                {
                                    // The icon is encoded with JpegBitmapEncoder into memory, then
                                    // written to iconName, replacing any earlier file.
                                    JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                                    encoder.Frames.Add(BitmapFrame.Create(mApkInfo.AppIcon));

                                    Byte[] bytes;
                                    using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                                    {
                                        encoder.Save(ms);
                                        bytes = ms.ToArray();
                                    }

                                    System.IO.FileStream fs = new System.IO.FileStream(iconName, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                                    using (System.IO.BinaryWriter writer = new System.IO.BinaryWriter(fs))
                                        writer.Write(bytes, 0, bytes.Length);
                                    fs.Close();

                                    bool flag = false;
                                    if (ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask().Where(ele => ele.Id == downloadTaskID).ToList().Count > 0)
                                    {
                                        ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask().Where(ele => ele.Id == downloadTaskID).FirstOrDefault().AppICON = iconName;
                                        flag = true;
                                    }

                                    if (!flag)
                                    {
                                        if (ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetCompleteTask().Where(ele => ele.Id == downloadTaskID).ToList().Count > 0)
                                        {
                                            ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetCompleteTask().Where(ele => ele.Id == downloadTaskID).FirstOrDefault().AppICON = iconName;
                                            flag = true;
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                LoggingHelper.Error("生成图片错误", ex, true);
                            }
                        });
                    }
                    else
                    {
                        // Without Java, the whole APK is unzipped into a temp folder under the
                        // icons folder. The temp folder is deleted first so files from an earlier
                        // APK cannot be picked up.
                        ZipFile zip = new ZipFile(apkFullName);
                        string temDirFullName = BaseDirectoryPath + AppConfig.APPS_ICON_DIR + "\\temp";
                        if (Directory.Exists(temDirFullName))
                        {
                            Directory.Delete(temDirFullName, true);
                        }
                        DirectoryInfo temdir = Directory.CreateDirectory(temDirFullName);
                        zip.ExtractAll(temDirFullName, ExtractExistingFileAction.OverwriteSilently);
                        if (temdir != null)
                        {
                            DirectoryInfo[] resDir = temdir.GetDirectories("res");
                            if (resDir.Length > 0)
                            {
                                // Drawable folders are scanned in the order GetDirectories returns
                                // them, and the first ICON.PNG found is used. The temp folder is
                                // deleted only after a match; otherwise it stays until the next
                                // call clears it at the start.
                                DirectoryInfo[] drawableDir = resDir[0].GetDirectories("drawable*");
                                foreach (DirectoryInfo dirItem in drawableDir)
                                {
                                    FileInfo[] fileInfos = dirItem.GetFiles("ICON.PNG");
                                    if (fileInfos.Length > 0)
                                    {
                                        File.Copy(fileInfos[0].FullName, iconName, true);
                                        bool isCopied = false;
                                        if (ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask().Where(ele => ele.Id == downloadTaskID).ToList().Count > 0)
                                        {
                                            ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask().Where(ele => ele.Id == downloadTaskID).FirstOrDefault().AppICON = iconName;
                                            isCopied = true;
                                        }
                                        if (!isCopied)
                                        {
                                            if (ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetCompleteTask().Where(ele => ele.Id == downloadTaskID).ToList().Count > 0)
                                            {
                                                ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetCompleteTask().Where(ele => ele.Id == downloadTaskID).FirstOrDefault().AppICON = iconName;
                                                isCopied = true;
                                            }
                                        }
                                        //生成完，删除掉临时生成文件
                                        if (Directory.Exists(temDirFullName))
                                        {
                                            Directory.Delete(temDirFullName, true);
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LoggingHelper.Error("读取本地图片路径错误", ex, true);
                }
            }
        }

        /// <summary>
        /// Publishes a TaskCenterEvent carrying a new DownloadTask copied field by field, so later
        /// changes to the original do not alter what subscribers received. SequenceNumber, file
        /// path, server URL and AppSize are not copied. Both list counts are taken now, on the
        /// calling thread.
        /// </summary>
        public void PublishMessage(DownloadTask _downloadTask, TaskCenterWorkType taskCenterWorkType, bool isComplete = false)
        {
            TaskCenterEventArgs args = new TaskCenterEventArgs();
            DownloadTask task = new DownloadTask();
            task.Id = _downloadTask.Id;
            task.AppName = _downloadTask.AppName;
            task.AppPkgName = _downloadTask.AppPkgName;
            task.AppICON = _downloadTask.AppICON;
            task.CompleteTime = _downloadTask.CompleteTime;
            task.DownloadSize = _downloadTask.DownloadSize;
            task.CurrentStatus = _downloadTask.CurrentStatus;
            task.DownloadPercent = _downloadTask.DownloadPercent;
            task.AppDownloadSpeed = _downloadTask.AppDownloadSpeed;
            task._TaskSource = _downloadTask._TaskSource;
            task.VersionCode = _downloadTask.VersionCode;
            args.downloadTask = task;
            args.WorkType = taskCenterWorkType;
            args.IsComplete = isComplete;
            args.downloadTaskCount = ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask().Count;
            args.completeTaskCount = ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetCompleteTask().Count;
            // Each publish runs on its own thread-pool task, so the caller is not blocked. Two
            // messages sent in a row can reach subscribers in either order.
            Task.Factory.StartNew(() =>
            {
                IEventAggregator eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
                eventAggregator.GetEvent<TaskCenterEvent>().Publish(args);
            });
        }

        /// <summary>
        /// 更新任务列表
        /// </summary>
        /// <param name="downloadTask"></param>
        public void UpdateDownloadTask(DownloadTask downloadTask)
        {
            // Saves the current state, then announces it. AppDownload and AppSetup call this after
            // each status change they make.
            AddDownloadTaskToStorage(downloadTask);
            PublishMessage(downloadTask, TaskCenterWorkType.Update);
        }

        #region 安装程序

        /// <summary>
        /// 进行程序安装
        /// </summary>
        /// <param name="downloadTask"></param>
        public void AppSetup(DownloadTask downloadTask)
        {
            // Installs one task through ADB. It refuses when the phone is not connected, claims
            // the single install slot under setupLock, and runs the ADB call on a background task.
            // Success moves the task to the completed list and failure marks it Error. Either way,
            // SetupNextApp then looks for the next Prepare task.
            bool isSetup = false;
            AppInstallCompleteEventArgs args = new AppInstallCompleteEventArgs();
            // Without a connected phone the task goes straight to Error and a message is shown
            // from a background task. AppInstallCompleteEvent is published with InstallCompleted
            // false, and SetupNextApp is not called on this path.
            if (ServiceLocator.Current.GetInstance<AppContext>().IsConnect != ConnectStatus.Successed)
            {
                downloadTask.CurrentStatus = Common.TaskStatus.Error;
                UpdateDownloadTask(downloadTask);
                Task.Factory.StartNew(() =>
                {
                    ServiceLocator.Current.GetInstance<IMessageBoxService>().Show("请连接手机", true);
                });
                args.InstallCompleted = false;
                args.msg = string.Empty;
                IEventAggregator eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
                eventAggregator.GetEvent<AppInstallCompleteEvent>().Publish(args);
                return;
            }
            // The slot is free only when no uncompleted task is Setuping. If another task holds
            // it, this call returns without changes and the task keeps its current status,
            // normally Prepare, until SetupNextApp picks it later.
            lock (setupLock)
            {
                if (ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask().Where
                                (e => e.CurrentStatus == Common.TaskStatus.Setuping).ToList().Count == 0)
                {
                    downloadTask.CurrentStatus = Common.TaskStatus.Setuping;
                    isSetup = true;
                }
            }
            if (isSetup)
            {
                args._TaskSource = downloadTask._TaskSource;
                args.AppPkgName = downloadTask.AppPkgName;
                UpdateDownloadTask(downloadTask);
                Task.Factory.StartNew(() =>
                {
                    string ret = string.Empty;
                    bool AddReplace = false;
                    List<string> Replace = new List<string>();
                    // Phones whose model is in this list get UpdateApp called with true; all
                    // others use the one-argument call. A null AboutPhoneInfo counts as a model
                    // that is not listed.
                    Replace.Add("GT-I9100");
                    Replace.Add("mi2");
                    if (ServiceLocator.Current.GetInstance<AppContext>().AboutPhoneInfo != null)
                    {
                        AboutPhone aboutPhone = (AboutPhone)ServiceLocator.Current.GetInstance<AppContext>().AboutPhoneInfo;
                        if (Replace.Contains(aboutPhone.model))
                            AddReplace = true;
                    }
                    if (AddReplace)
                        ret = ADBManager.UpdateApp(downloadTask.FileLocalPath, true);
                    else
                        ret = ADBManager.UpdateApp(downloadTask.FileLocalPath);
                    string errorMsg = string.Empty;
                    bool isResult = false;
                    //是否传输成功
                    isResult = ADBManager.AnalyseInstallResult(ret, out errorMsg);
                    // AnalyseInstallResult decides success from the ADB output and supplies the
                    // reason shown to the user on failure. The raw output is written to the log.
                    if (!isResult)
                    {
                        downloadTask.CurrentStatus = Common.TaskStatus.Error;
                        LoggingHelper.Error("应用安装失败:路径" + downloadTask.FileLocalPath + ",原因：" + ret);
                        UpdateDownloadTask(downloadTask);
                        ServiceLocator.Current.GetInstance<IMessageBoxService>().Show("应用安装失败，" + errorMsg, true);
                        args.InstallCompleted = false;
                        args.msg = string.Empty;
                        IEventAggregator eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
                        eventAggregator.GetEvent<AppInstallCompleteEvent>().Publish(args);
                    }
                    else
                    {
                        // On success the task becomes Installed with its total size and a
                        // CompleteTime to the minute, which CompareCompleteTime sorts on. The
                        // install event carries the version code and the raw ADB output.
                        downloadTask.CurrentStatus = Common.TaskStatus.Installed;
                        downloadTask.DownloadSize = ConvertSize.ByteToMB(downloadTask.AppSize, 1) + "";
                        downloadTask.CompleteTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm");

                        UpdateDownloadTask(downloadTask);
                        args.InstallCompleted = true;
                        args.VersionCode = downloadTask.VersionCode;
                        args.msg = ret;
                        IEventAggregator eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
                        eventAggregator.GetEvent<AppInstallCompleteEvent>().Publish(args);

                        // The move between the lists is queued on the UI dispatcher after the
                        // Installed state has been saved. Each of the Remove and Add events is
                        // published only if its own list operation succeeded.
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(() =>
                        {
                            if (ServiceLocator.Current.GetInstance<TaskCenterDataService>().DeleteUnCompleteTask(downloadTask))
                            {
                                PublishMessage(downloadTask, TaskCenterWorkType.Remove);
                            }
                            if (ServiceLocator.Current.GetInstance<TaskCenterDataService>().AddCompleteTask(downloadTask))
                            {
                                PublishMessage(downloadTask, TaskCenterWorkType.Add, true);
                            }
                        }));
                    }
                    // Runs after both outcomes, on the background task. By now this task is no
                    // longer Setuping, so the next Prepare task can claim the slot.
                    SetupNextApp();
                });
            }
        }

        private void SetupNextApp()
        {
            // Picks the last Prepare task in list order and passes it to AppSetup, which may still
            // decline if another install is running. Error tasks are never picked here;
            // RestartDownloadTask handles them.
            lock (waitSetupLock)
            {
                var task = ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask().Where
                    (e => e.CurrentStatus == Common.TaskStatus.Prepare).LastOrDefault();
                if (task != null)
                {
                    AppSetup(task);
                }
            }
        }

        #endregion 安装程序

        #region 下载程序

        /// <summary>
        /// 进行应用下载
        /// </summary>
        /// <param name="downloadTask"></param>
        public void AppDownload(DownloadTask downloadTask)
        {
            // Starts a transfer only when fewer than AppConfig.LimitDownloadTasks uncompleted
            // tasks are Downloading. For example, with a limit of 2 and two already running, the
            // task is left unchanged and waits for DownloadNextApp. When a transfer starts, the
            // Downloading state is saved and announced.
            bool isDownload = false;
            lock (downloadLock)
            {
                if (ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask()
                    .Where(e => e.CurrentStatus == Common.TaskStatus.Downloading).ToList().Count < AppConfig.LimitDownloadTasks)
                {
                    downloadTask.CurrentStatus = Common.TaskStatus.Downloading;
                    isDownload = true;
                }
            }
            if (isDownload)
            {
                var _downloadUtil = DownloadUtil.Instance;
                // DownloadUtil receives the task's own callbacks, so completion and total size
                // reach the handlers that AddHandler attached to this instance.
                _downloadUtil.StartDownload(downloadTask.Id, downloadTask.ServerUri, downloadTask.FileLocalPath, downloadTask.DownloadProgressChangedEvent
                       , downloadTask.DownloadCompletedEvent, downloadTask.DownloadSpeedChangedEvent, downloadTask.DownloadSizeChangedEvent, downloadTask.GetAppSizeEvent);

                UpdateDownloadTask(downloadTask);
            }
        }

        private void DownloadNextApp()
        {
            // Offers the last Waiting task in list order to AppDownload; if the limit is still
            // reached, nothing changes. It is called after a download is paused, deleted while
            // running or completed, and when a Waiting task is restarted.
            lock (waitDownloadLock)
            {
                var task = ServiceLocator.Current.GetInstance<TaskCenterDataService>().GetUnCompleteTask().Where
                    (e => e.CurrentStatus == Common.TaskStatus.Waiting).LastOrDefault();
                if (task != null)
                {
                    AppDownload(task);
                }
            }
        }

        #endregion 下载程序
    }
}
