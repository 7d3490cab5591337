/*
 * Keeps the list of app download and install tasks, downloads APK files over HTTP, and installs
 * them on a device through ADB. Each task is an AppDetail, and it lives in two places: the local
 * database through LocalDbHelper, and a live task-centre cache keyed by AppName. Work flows from
 * AddTaskCenter or AppInstall, to ThreadProcDownLoad on a thread-pool thread, to AppDownLoad, and
 * back into AppInstall once the download completes. Pause and removal reach a running download
 * only through the status of the cache entry, which the read loop checks on every pass. Saves and
 * deletes raise the TopRedPointRaise handler registered with iRegisterService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QualaRix.IService;
using System.IO;
using System.Net;
using QualaRix.Model;
using QualaRix.Common;
using QualaRix.Common.Tools;
using Ionic.Zip;
using QualaRix.Model.Service;
using System.Threading;
using QualaRix.Model.Extension;
using QualaRix.Common.ADB;
using System.IO.Ports;

namespace QualaRix.Service
{
    /// <summary>
    /// APP下载
    /// </summary>
    public class AppDownloadService : IAppDownloadService
    {
        #region 成员变量
        /// <summary>
        /// Static, so it is shared by all instances; it guards the cache read in the download loop
        /// that looks for a pause or a removed entry.
        /// </summary>
        private static readonly object _lockIsPause = new object();
        /// <summary>
        /// Makes the IsDowning check and set in AppDownLoad one step, so at most one thread
        /// downloads a given AppName.
        /// </summary>
        private static readonly object _lockIsDowning = new object();
        /// <summary>
        /// Serializes each read-then-save and each delete against the local database.
        /// </summary>
        private static readonly object _lockLocalFile = new object();
        private string BaseDirectoryPath = Model.AppConfig.BaseProgramDataDirectory;
        /// <summary>
        /// Static and shared by all instances; every call to GetTaskCenterAll replaces it with a
        /// fresh read, but DeleteTaskCenter reads it as last loaded.
        /// </summary>
        private static IList<AppDetail> appDetailList;

        private string rootDirPath = string.Empty;
        /// <summary>
        /// The task-centre cache holds each task's live status; download workers, pause requests
        /// and installs all talk to each other through it.
        /// </summary>
        private ITaskCenterService iTaskCenterService = Factory.iTaskCenterService;
        private IRegisterService iRegisterService = Factory.iRegisterService;
        /// <summary>
        /// Instance lock; LocalAppInstal holds it so that installs started through this instance
        /// run one at a time.
        /// </summary>
        private object lockObject = new object();

        #endregion

        #region IAppDownloadService 成员

        /// <summary>
        /// Reads every stored AppDetail, sorts them by SequenceNumber from highest to lowest, and
        /// stores the result in the shared appDetailList before returning it.
        /// </summary>
        public IList<AppDetail> GetTaskCenterAll()
        {
            appDetailList = LocalDbHelper.GetList<AppDetail>();
            appDetailList = appDetailList.OrderByDescending(s => s.SequenceNumber).ToList();
            return appDetailList;
        }

        /// <summary>
        /// Reloads the list, then keeps only 已完成 records when isComplete is true, or every other
        /// status when it is false, and returns them sorted by SequenceNumber from lowest to
        /// highest.
        /// </summary>
        public IList<AppDetail> GetTaskCenterComplete(bool isComplete)
        {
            IList<AppDetail> list = new List<AppDetail>();
            GetTaskCenterAll();
            foreach (var detail in appDetailList)
            {
                if (isComplete)
                {
                    if (detail.AppStatus == AppStatus.已完成)
                    {
                        list.Add(detail);
                    }
                }
                else
                {
                    if (detail.AppStatus != AppStatus.已完成)
                    {
                        list.Add(detail);
                    }
                }

            }
            return list.OrderBy(s => s.SequenceNumber).ToList();
        }


        public void AddTaskCenter(AppDetail appdetail)
        {
            // The target file is named after PackageName inside the download folder from the
            // settings.
            string path = Path.Combine(GetDownLoadPath(), appdetail.PackageName);
            appdetail.InstallLocation = path;
            GetTaskCenterAll();
           

            // If a record with the same AppName is already stored, that stored record is used
            // instead, with only the new download URL copied in, and its old file is deleted.
            foreach (var apk in appDetailList)
            {
                if (apk.AppName == appdetail.AppName)
                {
                    apk.ApkDownloadPath = appdetail.ApkDownloadPath;
                    appdetail = apk;
                  
                    var fileInfo = new FileInfo(path);
                    try
                    {
                        fileInfo.Delete();
                    }
                    catch
                    {
                        // If the old file cannot be deleted, nothing is queued and nothing is
                        // saved.
                        return ;
                    }

                    break;
                }
            }
            // A custom icon is used only when IconImageLocation differs from the default.
            if (!string.Equals(appdetail.IconImageLocation, appdetail.IconDefaultLocation))
            {
                appdetail.IconLocation = appdetail.IconImageLocation;
            }
            var taskApkInfo = iTaskCenterService.GetTaskCenterCache(appdetail.AppName);
            if (taskApkInfo != null)
            {
                // An existing cache entry marked 已删除 is brought back to 等待下载 before being
                // replaced.
                if (taskApkInfo.AppStatus == AppStatus.已删除)
                {
                    taskApkInfo.AppStatus = AppStatus.等待下载;
                }
            }
            appdetail.AppStatus = AppStatus.等待下载;
            // The cache entry is removed, including one marked deleted, and added again, so the
            // cache holds a single current entry for this AppName.
            if (iTaskCenterService.GetTaskCenterIgnorDelete(appdetail.AppName) != null)
            {
                iTaskCenterService.RemoveTaskCenterCacheClear(appdetail.AppName);
            }
            iTaskCenterService.AddTaskCenterCache(appdetail);
            // Pulses the red-point handler, which blocks this caller for about 200 ms, then saves
            // the record.
            SaveLocalData();
            SaveLocalData(appdetail);
            // Only the AppName is passed; the worker looks the task up in the cache again and acts
            // on the status it finds there.
            ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadProcDownLoad), appdetail.AppName);
        }

        //对已安装的数据进行处理 存在则修改app数据
        private void SaveLoalAppDetail(AppDetail appdetail)
        {
            // Saves only when a record with this AppName already exists, so installing an app that
            // is not stored adds no row to the database.
            GetTaskCenterAll();
            var model = appDetailList.Where(s => s.AppName == appdetail.AppName).FirstOrDefault();
            if (model != null)
            {
                SaveLocalData(appdetail);
            }
        }


        /// <summary>
        /// Installs a local APK file. The app name comes from the file name, and a stored record
        /// with that name is reused if there is one.
        /// </summary>
        public void LocalAppInstal(string appPath)
        {
            string appName = Path.GetFileNameWithoutExtension(appPath);
            var localDb = LocalDbHelper.GetList<AppDetail>();
            AppDetail appInfo = localDb.Where(s => s.AppName == appName).FirstOrDefault();
            
            if (appInfo == null)
            {
                // A new record gets a fresh GUID-named .apk path under apps\ as its
                // InstallLocation, and the default icon.
                appInfo = new AppDetail();
                appInfo.AppName = appName;
                string path = BaseDirectoryPath + "apps\\" + Guid.NewGuid() + ".apk";
                appInfo.InstallLocation = path;
                appInfo.IconLocation = appInfo.IconDefaultLocation;
            }

            FileInfo fileInfo = new FileInfo(appPath);
            // The first division is whole-number division on the byte count. For example,
            // 5,500,000 bytes gives 5371 KB, then about 5.245 MB.
            float length = fileInfo.Length / 1024;
            float size = length / 1024;
            // A file under 1024 bytes gives a size of 0, so the task is stored as 安装失败 with a size
            // of 0M.
            if (size == 0)
            {
                appInfo.CompleteSize = "0M";
                appInfo.Size = "0M";
                appInfo.AppStatus = AppStatus.安装失败;
                if (iTaskCenterService.GetTaskCenterIgnorDelete(appInfo.AppName) != null)
                {
                    iTaskCenterService.RemoveTaskCenterCacheClear(appInfo.AppName);
                }
                iTaskCenterService.AddTaskCenterCache(appInfo);
            }
            else
            {
                var evenlutor = size.ToString();
                // When the size prints in fewer than three characters, for example exactly 1 for
                // 1,048,576 bytes, the method returns before saving, copying or installing.
                if (evenlutor.Length < 3)
                {
                    return;
                }
                // The size keeps three characters, for example 5.245 gives "5.2M". For 11.44,
                // three characters give "11.M", so four are taken instead: "11.4M".
                appInfo.Size = size.ToString().Substring(0, 3) + "M";
                if (appInfo.Size.IndexOf(".M") != -1)
                {
                    appInfo.Size = size.ToString().Substring(0, 4) + "M";
                }
                appInfo.CompleteSize = appInfo.Size;
                appInfo.AppStatus = AppStatus.正在安装;
                if (iTaskCenterService.GetTaskCenterIgnorDelete(appInfo.AppName) != null)
                {
                    iTaskCenterService.RemoveTaskCenterCacheClear(appInfo.AppName);
                }
                iTaskCenterService.AddTaskCenterCache(appInfo);
            }
            // The record is saved once before icon extraction and again afterwards if an icon
            // location is set.
            SaveLocalData(appInfo);
            string iconLocation = GetLoaclAppInfo(appPath, appInfo.AppName);
            if (!string.IsNullOrEmpty(iconLocation))
            {
                appInfo.IconLocation = iconLocation;
            }
            if (appInfo.IconLocation != null)
            {
                SaveLocalData(appInfo);
                iTaskCenterService.AddTaskCenterCache(appInfo);
            }
            if (!Directory.Exists(BaseDirectoryPath + "apps\\"))
            {
                Directory.CreateDirectory(BaseDirectoryPath + "apps\\");
            }
            // The file is copied only when the source and the install path differ, compared by
            // full path and ignoring case; copying a file onto itself would throw.
            if (!string.Equals(Path.GetFullPath(appPath), Path.GetFullPath(appInfo.InstallLocation), StringComparison.OrdinalIgnoreCase))
            {
                File.Copy(appPath, appInfo.InstallLocation, true);
            }
            lock (lockObject)
            {
                AppInstall(appInfo);
                try
                {
                    // Deletes a debug.log file in the same folder as the APK, and ignores any
                    // error.
                    string logFilePath = appPath.Replace(Path.GetFileName(appPath), "debug.log");
                    File.Delete(logFilePath);
                }
                catch { }
            }


        }

        //获取图标
        private string GetLoaclAppInfo(string appPath, string appName)
        {
            // Treats the APK as a zip file, unpacks it into a ziptemp folder that is cleared
            // first, and copies the first ICON.PNG it finds to AppIcons\{appName}.png.
            try
            {
                ZipFile zip = new ZipFile(appPath);
                string ziptemp = BaseDirectoryPath + "\\ziptemp\\";
                string icon = BaseDirectoryPath + "\\AppIcons\\" + appName + ".png";

                if (Directory.Exists(ziptemp))
                {
                    Directory.Delete(ziptemp, true);
                }
                DirectoryInfo tempDir = Directory.CreateDirectory(ziptemp);
                zip.ExtractAll(ziptemp, ExtractExistingFileAction.OverwriteSilently);

                if (tempDir != null)
                {
                    var resDirectory = tempDir.GetDirectories("res");
                    if (resDirectory.Length > 0)
                    {
                        // Searches every res\drawable* folder in the order the file system returns
                        // them; the first folder with a match wins.
                        DirectoryInfo[] drawables = resDirectory[0].GetDirectories("drawable*");

                        foreach (DirectoryInfo di in drawables)
                        {
                            FileInfo[] fis = di.GetFiles("ICON.PNG");
                            if (fis.Length > 0)
                            {
                                File.Copy(fis[0].FullName, icon, true);
                                if (Directory.Exists(ziptemp))
                                {
                                    Directory.Delete(ziptemp, true);
                                }
                                return icon;
                            }
                        }
                    }
                }

            }
            catch { }
            // Returns null when no icon is found or when anything throws, including a file that is
            // not a valid zip.
            return null;
        }

        /// <summary>
        /// Acts on the task's current status: statuses still downloading are sent to the download
        /// worker, ready or failed installs are installed now, and any other status, such as 已完成,
        /// does nothing.
        /// </summary>
        public void AppInstall(AppDetail appdetail)
        {
            if (appdetail.AppStatus == AppStatus.等待下载 || appdetail.AppStatus == AppStatus.下载暂停 || appdetail.AppStatus == AppStatus.下载中 || appdetail.AppStatus == AppStatus.下载失败)
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadProcDownLoad), appdetail.AppName);
            }
            else if (appdetail.AppStatus == AppStatus.下载完成 || appdetail.AppStatus == AppStatus.正在安装 || appdetail.AppStatus == AppStatus.安装失败)
            {
                string path = string.Empty;
                // Falls back to the download-folder path when no InstallLocation is stored.
                if (string.IsNullOrEmpty(appdetail.InstallLocation))
                {
                    path = Path.Combine(GetDownLoadPath(), appdetail.PackageName);
                }
                else {
                    path = appdetail.InstallLocation;
                }
                appdetail.AppStatus = AppStatus.正在安装;
                if (iTaskCenterService.GetTaskCenterIgnorDelete(appdetail.AppName) != null)
                {
                    iTaskCenterService.RemoveTaskCenterCacheClear(appdetail.AppName);
                }
                // The cache shows 正在安装 before the ADB call, which blocks until it returns.
                iTaskCenterService.AddTaskCenterCache(appdetail);
                SaveLoalAppDetail(appdetail);
                appdetail.InstallLocation = path;
                var result = ADBManager.UpdateApp(path);
                // Success is decided by whether the ADB output text contains "Success".
                if (result.IndexOf("Success") != -1)
                {
                    // The app lists are read again before the task reads 已完成: its waiters count them.
                    Factory.iAppManageService.ReGetAppData();
                    appdetail.CompleteDate = DateTime.Now;
                    appdetail.AppStatus = AppStatus.已完成;
                    SaveLocalData(appdetail);
                    iTaskCenterService.AddTaskCenterCache(appdetail);
                }
                else
                {
                    // On failure the record is saved only if it already exists, and the cache
                    // shows 安装失败.
                    appdetail.AppStatus = AppStatus.安装失败;
                    SaveLoalAppDetail(appdetail);
                    iTaskCenterService.AddTaskCenterCache(appdetail);
                }
            }
        }


        /// <summary>
        /// Removes the task from the cache first, which also stops a running download at its next
        /// loop pass; the database row is deleted only if it appears in appDetailList.
        /// </summary>
        public void DeleteTaskCenter(AppDetail appdetail)
        {
            iTaskCenterService.RemoveTaskCenterCache(appdetail.AppName);
            var model = appDetailList.Where(s => s.AppName == appdetail.AppName).FirstOrDefault();
            if (model != null)
            {
                DeleteLocalData(appdetail);
            }
        }


        /// <summary>
        /// Only changes the cache; the running download sees 下载暂停 on its next loop pass and stops.
        /// </summary>
        public void AppDownLoadPause(AppDetail appdetail)
        {
            appdetail.AppStatus = AppStatus.下载暂停;
            iTaskCenterService.AddTaskCenterCache(appdetail);
        }

        /// <summary>
        /// Resumes the task according to its status, through the same branches as AppInstall.
        /// </summary>
        public void RefreshTask(AppDetail appdetail)
        {
            AppInstall(appdetail);
        }
        #endregion
        #region 线程安装与进度处理

        /// <summary>
        /// 线程下载
        /// </summary>
        /// <param name="state"></param>
        private void ThreadProcDownLoad(object state)
        {
            // state is an AppName. Both 等待下载 and 下载暂停 lead to a download, while every other status
            // stops here.
            if (state != null)
            {
                var appdetail = iTaskCenterService.GetTaskCenterCache(state.ToString());
                if (appdetail != null)
                {
                    switch (appdetail.AppStatus)
                    {
                        // 下载中 means another worker already has this task.
                        case AppStatus.下载中:
                            break;
                        case AppStatus.等待下载:
                            AppDownLoad(appdetail);
                            break;
                        case AppStatus.下载暂停:
                            // Going on: the read loop stops on a paused cache entry, so it is downloading again.
                            appdetail.AppStatus = AppStatus.下载中;
                            AppDownLoad(appdetail);
                            break;
                        default:
                            return;
                    }
                  
                }
            }
        }


        //下载app
        private void AppDownLoad(AppDetail appdetail)
        {
            // A task without PackageName has no target file, so it is skipped.
            if (appdetail.PackageName == null)
            {
                return;
            }
            // Check and set of the IsDowning flag happen under one lock; the finally block clears
            // the flag on every path that gets past here.
            lock (_lockIsDowning)
            {
                var isDowning = DataCollectionCache<bool>.GetCollectionCache(DataCacheKey.IsDowning, appdetail.AppName);
                if (isDowning)
                {
                    //如果已经开始线程安装 不做任何操作
                    return;
                }
                DataCollectionCache<bool>.AddCollectionCache(DataCacheKey.IsDowning, true, appdetail.AppName);
            }

            string path = Path.Combine(GetDownLoadPath(), appdetail.PackageName);
            var fileinfo = new FileInfo(path);
            // Any previous file is deleted, so the download writes a fresh file.
            fileinfo.Delete();

            FileStream fs = null;
            long length;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            if (!fileinfo.Exists)
            {
                fs = fileinfo.Create();
                length = fs.Length;
            }
            else
            {
                fs = fileinfo.OpenWrite();
                length = fs.Length;
                fs.Seek(length, SeekOrigin.Current);
            }
            using (FileStream fileStream = fs)
            {
                AppDetail model = null;
                try
                {
                    #region webread方式下载

                    HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(new Uri(appdetail.ApkDownloadPath, UriKind.Absolute));
                    // Asks the server for bytes from the current file length onward.
                    request.AddRange((int)length);
                    HttpWebResponse response = null;
                    response = (HttpWebResponse)request.GetResponse();
                    if (response != null)
                    {
                        using (Stream stream = response.GetResponseStream())
                        {
                            if (stream != null)
                            {
                                byte[] buffer = new byte[1024];
                                // The total size is the bytes the server will send plus the bytes
                                // already on disk.
                                var totalLen = response.ContentLength + length;
                                var num = stream.Read(buffer, 0, buffer.Length);
                                appdetail.Size = ConvertSize.ByteToMB(totalLen, 2);
                                long completeLength = 0;
                                completeLength += length;
                                DateTime oldTime = DateTime.Now;
                                int temp = 0;
                                bool isPause = true;
                                int count = 0;
                                // Reads in 1 KB chunks until the stream returns 0, or until a
                                // pause or removal is seen.
                                while (num > 0)
                                {
                                    //将网络数据写入到本地文件中
                                    fs.Write(buffer, 0, num);
                                    num = stream.Read(buffer, 0, buffer.Length);
                                    //提示文字赋值
                                    completeLength += num;
                                    temp += num;
                                    appdetail.CompleteSize = ConvertSize.ByteToM(completeLength);
                                    appdetail.ProgressPercent = ProgressPercent(appdetail.CompleteSize, appdetail.Size);
                                    DateTime nowTime = DateTime.Now;

                                    // About once a second the speed is the bytes read since the
                                    // last update divided by whole elapsed seconds; for example,
                                    // 300,000 bytes over 1.4 s gives 300000.
                                    if (oldTime.AddSeconds(1) <= nowTime)
                                    {
                                        var downTime = nowTime - oldTime;

                                        oldTime = nowTime;
                                        appdetail.DownSpeed = Math.Round((double)temp / (double)downTime.Seconds, 2);
                                        temp = 0;
                                    }
                                    // Every chunk re-reads the cache entry under _lockIsPause, so
                                    // a pause or delete takes effect within one chunk.
                                    lock (_lockIsPause)
                                    {
                                        model = iTaskCenterService.GetTaskCenterCache(appdetail.AppName);
                                        // A removed entry stops the loop and leaves model null, so
                                        // the finally block does not save.
                                        if (model == null)
                                        {
                                            break;
                                        }
                                        if (model.AppStatus == AppStatus.下载暂停)
                                        {
                                            //注意暂停会退出 使后面的线程改变下载状态无效
                                            appdetail.AppStatus = AppStatus.下载暂停;
                                            isPause = false;
                                            break;
                                        }
                                        // Set before the task centre is told: a pause made while it redraws stays.
                                        appdetail.AppStatus = AppStatus.下载中;
                                        count++;
                                        // The progress is pushed to the cache on every 200th
                                        // chunk, which is about 200 KB of full reads, not on every
                                        // chunk.
                                        if (count >= 200)
                                        {
                                            iTaskCenterService.AddTaskCenterCache(appdetail);
                                            count = 0;
                                        }
                                    }
                                }
                                // isPause stays true unless a pause was seen, so only a read loop
                                // that ran to its end marks the task 下载完成.
                                if (isPause)
                                {
                                    appdetail.CompleteSize = appdetail.Size;
                                    appdetail.AppStatus = AppStatus.下载完成;
                                }
                                fs.Flush();
                                fs.Close();
                                stream.Flush();
                                stream.Close();
                            }
                        }
                    }
                    #endregion

                }
                catch
                {
                    // Any error in the request, the reads or the writes marks the task 下载失败.
                    appdetail.AppStatus = AppStatus.下载失败;
                }
                finally
                {
                    // The task is written back only when the loop read a cache entry at least
                    // once, and saved to the database only if a record already exists there.
                    if (model != null)
                    {
                        iTaskCenterService.AddTaskCenterCache(appdetail);
                        var apkList = GetTaskCenterAll();
                        if (apkList.Where(s => s.AppName == appdetail.AppName).FirstOrDefault() != null)
                        {
                            SaveLocalData(appdetail);
                        }
                    }
                    // The flag is cleared before the install starts, so a new download can be
                    // queued while the install runs.
                    DataCollectionCache<bool>.RemoveCollectionCache(DataCacheKey.IsDowning, appdetail.AppName);
                    if (appdetail.AppStatus == AppStatus.下载完成)
                    {
                        // A finished download goes straight to the install branch of AppInstall on
                        // this same worker thread.
                        appdetail.AppStatus = AppStatus.正在安装;
                        AppInstall(appdetail);
                    }
                }
            }
        }

        #endregion

        #region 计算百分比
        /// <summary>
        /// 计算百分号
        /// </summary>
        /// <param name="completeSize">已完成</param>
        /// <param name="totalSize">完整包</param>
        /// <returns></returns>
        public int ProgressPercent(string completeSize, string totalSize)
        {
            // Both values are size strings; an empty or null value gives 0.
            if (string.IsNullOrEmpty(completeSize) || string.IsNullOrEmpty(totalSize))
            {
                return 0;
            }
            if (string.IsNullOrEmpty(completeSize))
            {
                return 0;
            }
            // Strips every M and B and parses what is left as a number.
            double complete = double.Parse(completeSize.Replace("M", "").Replace("B", ""));
            double total = double.Parse(totalSize.Replace("M", "").Replace("B", ""));
            if (complete == 0)
            {
                return 0;
            }
            // The ratio is rounded to two decimals, then scaled by 147. For example, "5M" of "10M"
            // gives 0.5, so 73.5, which rounds to 74.
            double percent = Math.Round((double)complete / (double)total, 2);
            return (int)Math.Round(147 * percent, 0);
        }
        #endregion

        #region   下载进度变化保存事件

        /// <summary>
        /// Calls the red-point handler with true, then false, waiting 100 ms after each call.
        /// </summary>
        private void SaveLocalData()
        {
            ChangedEventHandler changeBallPath = iRegisterService.ChangedEventContainer(RegisterType.TopRedPointRaise);
            EventArgsInfo arg = new EventArgsInfo();
            arg.EventArgsBool = true;
            changeBallPath(arg);
            Thread.Sleep(100);
            arg.EventArgsBool = false;
            changeBallPath(arg);
            Thread.Sleep(100);
        }

        /// <summary>
        /// Saves the record under _lockLocalFile, then raises the red-point handler.
        /// </summary>
        private void SaveLocalData(AppDetail appdetail)
        {
            ChangedEventHandler changeBallPath = iRegisterService.ChangedEventContainer(RegisterType.TopRedPointRaise);
            EventArgsInfo arg = new EventArgsInfo();

            if (appdetail.AppStatus == Model.AppStatus.已完成)
            {
                lock (_lockLocalFile)
                {
                    GetTaskCenterAll();
                    var model = appDetailList.Where(s => s.AppName == appdetail.AppName).FirstOrDefault();
                    // A record that already exists is saved with its stored Guid and
                    // SequenceNumber, so its place in the sorted lists stays the same.
                    if (model != null)
                    {
                        appdetail.Guid = model.Guid;
                        appdetail.SequenceNumber = model.SequenceNumber;
                    }
                    LocalDbHelper.Save<AppDetail>(appdetail);
                }

                // After a completion the red point is set to true if any unfinished task remains
                // and false if none does.
                IList<AppDetail> list = Factory.iAppDownloadService.GetTaskCenterComplete(false);
                if (list != null && list.Count > 0)
                {
                    arg.EventArgsBool = true;
                    changeBallPath(arg);
                }
                else
                {
                    arg.EventArgsBool = false;
                    changeBallPath(arg);
                }
            }
            else
            {
                lock (_lockLocalFile)
                {
                    GetTaskCenterAll();
                    var model = appDetailList.Where(s => s.AppName == appdetail.AppName).FirstOrDefault();
                    if (model != null)
                    {
                        appdetail.Guid = model.Guid;
                        appdetail.SequenceNumber = model.SequenceNumber;
                    }
                    LocalDbHelper.Save<AppDetail>(appdetail);
                }
                // Any save of a status other than 已完成 sets the red point to true.
                arg.EventArgsBool = true;
                changeBallPath(arg);
            }

        }

        /// <summary>
        /// Deletes the record, then sets the red point from whether any unfinished task remains.
        /// </summary>
        private void DeleteLocalData(AppDetail appdetail)
        {
            lock (_lockLocalFile)
            {
                LocalDbHelper.Delete<AppDetail>(appdetail);
            }
            IList<AppDetail> list = Factory.iAppDownloadService.GetTaskCenterComplete(false);
            ChangedEventHandler changeBallPath = iRegisterService.ChangedEventContainer(RegisterType.TopRedPointRaise);
            EventArgsInfo arg = new EventArgsInfo();
            if (list != null && list.Count > 0)
            {
                arg.EventArgsBool = true;
                changeBallPath(arg);
            }
            else
            {
                arg.EventArgsBool = false;
                changeBallPath(arg);
            }
        }
        #endregion
        //获取配置文件保存位置信息
        private string GetDownLoadPath()
        {
            // The folder comes from the current settings on every call and is created if it does
            // not exist yet.
            var obj = Factory.iSettingsService.ReadSettings();
            string path = obj.FileSavePath;
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }
    }
}
