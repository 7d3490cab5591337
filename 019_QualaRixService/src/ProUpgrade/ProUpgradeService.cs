/*
 * Checks a server for a newer program, downloads and unpacks the upgrade package, then launches an
 * external updater and ends the process. CheckUpgradePro asks the server and stores the reply in
 * DataCache under UpgradeWebInfo. UpgradeStart, DownloadFiles and the updater thread all read the
 * reply from that cache, so CheckUpgradePro must run first. DownloadTask streams the package to
 * disk, publishes progress under UpgradeProProcess, and polls UpgradeProOperate to pause or stop.
 * StartUpgradeExe records the new version codes, runs update.exe elevated and exits the program.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using System.IO;
using System.Net;
using QualaRix.Common.Tools;
using QualaRix.Model;
using QualaRix.Model.Server;
using QualaRix.IService.ProUpgrade;
using QualaRix.Common.ADB;
using System.Web;
using QualaRix.Common;

namespace QualaRix.Service.ProUpgrade
{
    public class ProUpgradeService : QualaRix.IService.ProUpgrade.IProUpgradeService
    {
        /// <summary>
        /// Fixed path of the downloaded package, built once when the service is constructed.
        /// DownloadFiles deletes its directory, and DownloadTask recreates the file on every
        /// attempt.
        /// </summary>
        private string _downloadFile = VersionConfigHelper.UpdateDownloadTempDirectoryPath + "tempFile.zip";        
        #region 更新方法
        /// <summary>
        /// 启动时向服务器获取升级包信息 如果有强制更细 或者升级文件持久化操作 或者升级时间相同（每天、天数）
        /// </summary>
        public ProUpgradeNavi CheckUpgradePro(bool isStartExcutive=false)
        {
            // Always asks the server. On any failure the result is an object with CanUpdate false
            // rather than null, and either way it is also cached.
            WebUpgradeInfo upgradeInfo = AysncGetUpgradeInfo();

            // The stored date code is compared as text with today's day of year (1 to 366); the
            // year is part of neither value.
            string tempUpdatePlatformDateCode =VersionConfigHelper.GetDateCode().ToString();
            string currentDateCode = DateTime.Now.DayOfYear.ToString();
            if (upgradeInfo == null || !upgradeInfo.CanUpdate)
            {
                return ProUpgradeNavi.NoNeedUpgrade;
            }
            if (upgradeInfo.CanUpdate)
            {
                // An isUpgrade of "1" marks a forced upgrade and takes priority over the date
                // check.
                if (upgradeInfo.isUpgrade == "1")
                {
                    return ProUpgradeNavi.Upgrade;
                }
                else
                {
                    // A matching date code suppresses the offer only during the startup check. A
                    // manual check (isStartExcutive false) on the same day still gets CanUpgrade.
                    if (tempUpdatePlatformDateCode == currentDateCode)
                    {
                        if (isStartExcutive)
                        {
                            return ProUpgradeNavi.NoNeedUpgrade;
                        }
                    }
                    return ProUpgradeNavi.CanUpgrade;
                }
            }
            else
            {
                return ProUpgradeNavi.NoNeedUpgrade;
            }
        }
        /// <summary>
        /// 向服务器请求升级信息
        /// </summary>
        /// <returns>升级信息对象</returns>
        private WebUpgradeInfo AysncGetUpgradeInfo()
        {
            //本地缓存获取版本号
            string versionCode = VersionConfigHelper.GetVersionCode();
            string requestUrl = Model.AppConfig.CheckUpgradePCSuite;
            // The local version code is the only data sent to the configured check address.
            string requestData = "currentVersion=" + versionCode;

            QualaRix.Common.HttpWebClient httpWebClient = new HttpWebClient();
            string respondData;
            try
            {
                respondData = httpWebClient.RequestData(requestUrl, requestData);
            }
            catch (Exception)
            {
                // An unreachable server is treated as an empty response: nothing is offered.
                respondData = string.Empty;
            }

            // The reply is URL-decoded before being parsed as JSON. An empty reply, including one
            // from a failed request, gives CanUpdate false.
            string jsonDataString = HttpUtility.UrlDecode(respondData);
            WebUpgradeInfo resultData = new WebUpgradeInfo();
            if (string.IsNullOrEmpty(jsonDataString))
            {
                resultData = new WebUpgradeInfo();
                resultData.CanUpdate = false;
            }
            else
            {
                resultData = JsonHelper.Deserialize<WebUpgradeInfo>(jsonDataString);
                if (resultData != null)
                {
                    // CanUpdate is not taken from the server: any reply that deserializes to an
                    // object counts as an available update.
                    resultData.CanUpdate = true;
                }
                else
                {
                    resultData = new WebUpgradeInfo();
                    resultData.CanUpdate = false;
                }
            }
            // Replaces any earlier cached reply, so the other methods always see the result of the
            // latest check.
            DataCache<WebUpgradeInfo>.AddCache(DataCacheKey.UpgradeWebInfo, resultData);
            return resultData;
        }
        /// <summary>
        /// 启动Upgrade线程进行升级包下载
        /// </summary>
        public ProUpgradeStartNavi UpgradeStart()
        {
            // Without a prior CheckUpgradePro, or when that check found nothing, this reports
            // DownloadFilesError and starts no download.
            WebUpgradeInfo upgradeInfo = DataCache<QualaRix.Model.Server.WebUpgradeInfo>.GetCache(DataCacheKey.UpgradeWebInfo);
            if (upgradeInfo == null || !upgradeInfo.CanUpdate)
            {
                return ProUpgradeStartNavi.DownloadFilesError;
            }

            // True means the package was both downloaded and unpacked.
            if (DownloadFiles())
            {
                return ProUpgradeStartNavi.UpdateingLowVerson;
            }
            else
            {
                // After a failed download, a forced upgrade gives UpdateingForceLowVerson.
                // Otherwise the cached ExitApplication flag chooses between UpdateingStart and
                // NotUpdate.
                if (upgradeInfo.isUpgrade == "1")
                {//强制升级
                    return ProUpgradeStartNavi.UpdateingForceLowVerson;
                }
                else
                {
                    if (DataCache<bool>.GetCache(DataCacheKey.ExitApplication))
                    {
                        return ProUpgradeStartNavi.UpdateingStart;
                    }
                    else
                    {
                        return ProUpgradeStartNavi.NotUpdate;
                    }
                }
            }
        }
        delegate void ExitProcessAction(object obj);
        public void StartUpgradeExe()
        {
            // Returns immediately; the launch and the exit run on a pool thread.
            ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadPoolStartUpgradeExe));
        }
        private void ThreadPoolStartUpgradeExe(object state)
        {
            // If no reply is cached, reading CanUpdate throws, the empty catch below absorbs it,
            // and nothing is launched.
            WebUpgradeInfo upgradeInfo = DataCache<QualaRix.Model.Server.WebUpgradeInfo>.GetCache(DataCacheKey.UpgradeWebInfo);
            try
            {
                if (upgradeInfo.CanUpdate)
                {
                    string tempInnerVersion = upgradeInfo.innerVersion;
                    string tempProVersion = upgradeInfo.newVersion;
                    // The new inner and product versions are written to the temporary version
                    // config before update.exe starts.
                    TempVersionConfigHelper.SetVersionCode(tempInnerVersion);
                    TempVersionConfigHelper.SetProVersionCode(tempProVersion);
                    // The runas verb with shell execute asks Windows for elevation. If the user
                    // refuses, Process.Start throws, the catch swallows the exception, and the
                    // program keeps running without exiting.
                    ProcessStartInfo process = new ProcessStartInfo()
                    {
                        FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "update.exe"),
                        Arguments = "start in QualaRix",
                        UseShellExecute = true,
                        CreateNoWindow = true,
                        WindowStyle = ProcessWindowStyle.Hidden,
                        Verb = "runas"
                    };
                    Process.Start(process);
                    // The process is ended right after update.exe has been started.
                    ExitApplication(state);
                }
            }
            catch (Exception)
            { }
        }

        private void ExitApplication(object obj)
        {
            // Stops every process with any of the three adb-related names before the program shuts
            // down.
            QualaRix.Common.ADB.ADBCommand.KillProcess("adb");
            QualaRix.Common.ADB.ADBCommand.KillProcess("snadb");
            QualaRix.Common.ADB.ADBCommand.KillProcess("adbZh");
            // The program's window goes first, and its tray icon with it, as the top bar's 关闭
            // ends it: an icon still shown at the exit made Mono's finalizer crash.
            var mainForm = System.Windows.Forms.Application.OpenForms["MainForm"];
            if (mainForm != null)
            {
                // Invoke runs Dispose on the form's own UI thread, because this code runs on a
                // pool thread; the call waits until Dispose finishes.
                mainForm.Invoke(new System.Windows.Forms.MethodInvoker(mainForm.Dispose));
            }
            Environment.Exit(0);
        }

        /// <summary>
        /// 下载文件项
        /// </summary>
        private bool DownloadFiles()
        {
            // Relies on the cached reply; UpgradeStart checks for it before calling here.
            WebUpgradeInfo upgradeInfo = DataCache<QualaRix.Model.Server.WebUpgradeInfo>.GetCache(DataCacheKey.UpgradeWebInfo);
            if (!upgradeInfo.CanUpdate)
            {
                return false;
            }

            string fileDownLoadUri = upgradeInfo.fullPkgURL;

            // With no package address, this returns false without touching the disk.
            if (string.IsNullOrEmpty(fileDownLoadUri))
            { 
                return false;
            }

            #region Problem Solve:缓存目录已存在，新建文件不成功 解决方案
            try
            {
                // Removes the whole download directory and its contents. A failure here is
                // ignored, and the existence check below then simply finds the directory still
                // there.
                if (Directory.Exists(VersionConfigHelper.UpdateDownloadTempDirectoryPath))
                {
                    Directory.Delete(VersionConfigHelper.UpdateDownloadTempDirectoryPath, true);
                }
            }
            catch
            { }
            #endregion

            if (!Directory.Exists(VersionConfigHelper.UpdateDownloadTempDirectoryPath))
            {
                Directory.CreateDirectory(VersionConfigHelper.UpdateDownloadTempDirectoryPath);
            }

            int count = 0;       //重新下载次数计数
            bool result = false;
            // count starts at 0 and the loop runs while count <= 3, so there are at most four
            // attempts. Only an exception counts toward a retry. A false from DownloadTask means a
            // stop request and ends at once.
            while (!result && count <= 3)
            {
                try
                {
                    bool tempBool = false;
                    tempBool = DownloadTask(_downloadFile, fileDownLoadUri);
                    if (!tempBool)
                    {
                        return false;
                    }
                    result = true;
                }
                catch (Exception)
                {
                    count++;
                }
            }

            // After four exceptions result is still false, so nothing is unpacked.
            if (result && File.Exists(_downloadFile))
            {
                #region Problem Solve:缓存目录已存在，新建文件不成功 解决方案
                try
                {
                    // The unpack target is cleared first, with failures ignored, so files from an
                    // earlier unpack do not mix with the new ones.
                    if (Directory.Exists(VersionConfigHelper.UpdateFilesTempDirectoryPath))
                    {
                        Directory.Delete(VersionConfigHelper.UpdateFilesTempDirectoryPath, true);
                    }
                }
                catch
                { }
                #endregion
                try
                {
                    // The outcome of Decompress is returned as is, and any exception from it
                    // counts as failure.
                    bool resultDecompress = QualaRix.Common.Tools.FileCompressionHelper.Decompress(_downloadFile, VersionConfigHelper.UpdateFilesTempDirectoryPath);
                    return resultDecompress;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        

        /// <summary>
        /// 断点续传核心代码
        /// </summary>
        /// <param name="localFileFullPath">存储文件目录（下载后的文件存储目录）</param>
        /// <param name="downloadUri">服务器下载地址（绝对地址）</param>
        public bool DownloadTask(string localFileFullPath, string downloadUri)
        {
            // The file is deleted and recreated, so fileCurrentLength below is always 0. The Range
            // header therefore asks from byte 0, and each attempt downloads the whole package
            // again.
            FileInfo fileinfo = new FileInfo(localFileFullPath);
            if (fileinfo.Exists)
            {
                fileinfo.Delete();    //存在则删除
            }
            if (!Directory.Exists(Path.GetDirectoryName(localFileFullPath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(localFileFullPath));
            }
            FileStream fileStream = fileinfo.Create();
            long fileCurrentLength = fileStream.Length;
            using (fileStream)
            {
                // The address must be absolute. Otherwise the Uri constructor throws, and
                // DownloadFiles counts that as a failed attempt.
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(new Uri(downloadUri, UriKind.Absolute));
                //设置文件访问位置
                httpWebRequest.AddRange(Convert.ToInt32(fileCurrentLength));
                //缓存实例
                ProUpgradeProcess cacheProProgress = new ProUpgradeProcess();
                ProUpgradeOperate upgradeOperateModel = new ProUpgradeOperate();
                #region 111
                //你可以设置超时等网络请求属性
                try
                {
                    HttpWebResponse response = (HttpWebResponse)httpWebRequest.GetResponse();
                    if (response != null)
                    {
                        Stream responseStream = response.GetResponseStream();
                        using (responseStream)
                        {
                            if (responseStream != null)
                            {
                                byte[] bytes = new byte[1024];
                                // The total adds the already-written length (0 here) to the length
                                // the server reports.
                                long totleFileCount = response.ContentLength + fileCurrentLength; //下载总大小，实际包含已下载的大小
                                int contentsize = responseStream.Read(bytes, 0, bytes.Length);
                                long alreadyLeght = fileCurrentLength + contentsize;
                                // The percentage is rounded to a whole number, e.g. 524,288 bytes
                                // of 2,097,152 gives 25.
                                double intPercentCount = Math.Round(alreadyLeght * 100.0 / totleFileCount, 0);
                                double tempDouble = intPercentCount;
                                double speedDouble = 0.0;
                                string speedStr = string.Empty;
                                string tempSpeedStr = string.Empty;
                                bool refashInit = false;
                                DateTime t1 = DateTime.Now;
                                TimeSpan t1Span = new TimeSpan(t1.Ticks);
                                double nums = 0.0;
                                string downloadsizeStr = string.Empty;
                                string tempdownloadsizeStr = string.Empty;
                                // The total is shown in MB with one decimal, e.g. 3,670,016 bytes
                                // gives "3.5".
                                double totalFileSizeTemp = Math.Round(totleFileCount / 1024.0 / 1024.0, 1);
                                string totalFileSizeString = totalFileSizeTemp.ToString();
                                cacheProProgress = new ProUpgradeProcess() { DownloadPercent = 0.0, DownloadSize = "0", DownloadSpeed = "0", DownloadTotalSize = "0" };
                                // Each pass writes the chunk read before it, then reads the next
                                // one. The loop ends when Read returns 0.
                                while (contentsize > 0)
                                {
                                    // The operate object is fetched again for every chunk. While
                                    // it exists and IsProUpgradePlay is false, the thread sleeps
                                    // in 100 ms steps. A stop request during that wait clears the
                                    // flag and returns false.
                                    upgradeOperateModel = DataCache<ProUpgradeOperate>.GetCache(DataCacheKey.UpgradeProOperate);
                                    if (upgradeOperateModel != null)
                                    {
                                        while (!upgradeOperateModel.IsProUpgradePlay)
                                        {
                                            Thread.Sleep(100);
                                            if (upgradeOperateModel.IsProUpgradeStop)
                                            {
                                                upgradeOperateModel.IsProUpgradeStop = false;
                                                return false;
                                            }
                                        }
                                    }
                                    // Once a full second has been measured, the speed window
                                    // restarts from now with a zero byte count.
                                    if (refashInit)
                                    {
                                        DateTime initTempTime = DateTime.Now;
                                        t1Span = new TimeSpan(initTempTime.Ticks);
                                        nums = 0.0;
                                    }
                                    #region 写文件
                                    fileStream.Write(bytes, 0, contentsize);
                                    #endregion
                                    contentsize = responseStream.Read(bytes, 0, bytes.Length);
                                    alreadyLeght = alreadyLeght + contentsize;
                                    nums = nums + contentsize;
                                    intPercentCount = Math.Round(alreadyLeght * 100.0 / totleFileCount, 0);
                                    TimeSpan t2Span = new TimeSpan(DateTime.Now.Ticks);
                                    TimeSpan tspan = t2Span.Subtract(t1Span).Duration();
                                    if (tspan.TotalMilliseconds > 1000.0)
                                    {
                                        refashInit = true;
                                        // Speed in KB/s over the last window, e.g. 1,536,000 bytes
                                        // in 1,500 ms gives 1,536,000 / 1024 / 1500 × 1000 = 1000.
                                        speedDouble = Math.Round(nums / 1024.0 / tspan.TotalMilliseconds * 1000, 0);
                                        tempSpeedStr = speedDouble.ToString();
                                    }
                                    else
                                    {
                                        refashInit = false;
                                    }

                                    // Each progress field changes only when its rounded value
                                    // changes, but the object is stored in the cache on every
                                    // chunk.
                                    if (intPercentCount != tempDouble)
                                    {
                                        cacheProProgress.DownloadTotalSize = totalFileSizeString;
                                        tempDouble = intPercentCount;
                                        cacheProProgress.DownloadPercent = tempDouble;
                                    }

                                    if (tempSpeedStr != speedStr)
                                    {
                                        speedStr = tempSpeedStr;
                                        cacheProProgress.DownloadSpeed = speedStr;
                                    }
                                    string downloadsizeTempStr = Math.Round(alreadyLeght / 1024.0 / 1024.0, 1).ToString();
                                    if (downloadsizeTempStr != tempdownloadsizeStr)
                                    {
                                        tempdownloadsizeStr = downloadsizeTempStr;
                                        cacheProProgress.DownloadSize = tempdownloadsizeStr;
                                    }

                                    if (upgradeOperateModel != null)
                                    {
                                        // A stop request during active downloading takes effect
                                        // after the current chunk has been written.
                                        if (upgradeOperateModel.IsProUpgradeStop)
                                        {
                                            upgradeOperateModel.IsProUpgradeStop = false;
                                            return false;
                                        }
                                    }

                                    DataCache<ProUpgradeProcess>.AddCache(DataCacheKey.UpgradeProProcess, cacheProProgress);
                                }
                                fileStream.Flush(); fileStream.Close();
                                responseStream.Flush(); responseStream.Close();
                            }
                        }
                    }
                }
                finally 
                {
                    // Runs on every exit path: completion, stop or exception. Readers of
                    // UpgradeProProcess therefore see the progress reset.
                    cacheProProgress = new ProUpgradeProcess();//关键
                    DataCache<ProUpgradeProcess>.AddCache(DataCacheKey.UpgradeProProcess, cacheProProgress);
                }
                //远程请求经验的流对象释放方式
                #endregion
            }
            // Returns true whenever no stop arrived and no exception escaped, including when the
            // body was empty.
            return true;
        }
        #endregion
    }
}
