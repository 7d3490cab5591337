/*
 * Keeps the connected device's app lists for the service. It fills a shared DataCache with the
 * system and third-party lists through the socket layer, and builds AppDetail views from those
 * entries. It also asks a remote server which apps can be upgraded, and runs move, upgrade and
 * uninstall commands through ADBManager. Reads can block: GetCacheAppList polls until a list is
 * cached or the device disconnects, and GetUpdgradeAppList polls until the upgrade list is cached,
 * so a refresh must store data before readers return. The cached objects are shared and edited in
 * place by the cache-editing methods, and ignored upgrades are kept per IMEI in LocalDbHelper.
 */
using QualaRix.Common;
using QualaRix.Common.ADB;
using QualaRix.Common.Tools;
using QualaRix.Model;
using QualaRix.Model.Service;
using QualaRix.IService.AppManage;
using QualaRix.Communicate;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using System.Web;
using System.Management;
using System.Threading;
namespace QualaRix.Service.AppManage
{
    /// <summary>
    /// 应用管理服务
    /// </summary>
    public class AppManageService : IAppManageService
    {
        /// <summary>
        /// Static, so ReGetAppData calls on any instance run one at a time.
        /// </summary>
        private static readonly object _lockReGetAppData = new object();

        #region 基础服务
        /// <summary>
        /// 获取所有App
        /// </summary>
        public void BaseGetAppList()
        {
            // Returns at once; the list fetch and the later icon fetch both run on thread-pool
            // threads, so callers cannot rely on the lists being cached when this returns.
            ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadProcGetAppList));
        }

        /// <summary>
        /// 获取应用列表的线程方法
        /// </summary>
        /// <param name="state"></param>
        private void ThreadProcGetAppList(object state)
        {
            // The system list (true) is requested before the third-party list (false), and both
            // calls finish before icon work is queued.
            Appinfo.SocketGetAppList(true);
            Appinfo.SocketGetAppList(false);
            // Icons are fetched on a further pool thread, so icon loading does not hold up the
            // list thread.
            ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadProcGetAppIconList));
        }

        /// <summary>
        /// 线程获取应用列表图标
        /// </summary>
        /// <param name="state"></param>
        private void ThreadProcGetAppIconList(object state)
        {
            // BaseGetAllAppList waits in GetCacheAppList until both list keys are cached, or gets
            // null for a list once the device reports disconnected.
            var iAllAppList = BaseGetAllAppList();
            foreach (var item in iAllAppList)
            {
                // One icon request per package, sent one after another in list order: system apps
                // first, then third-party apps.
                Appinfo.SocketAppIcon(item.PackageName);
            }
        }

        /// <summary>
        /// 获取本地和三方应用App
        /// </summary>
        /// <returns></returns>
        private IList<AppDetail> BaseGetAllAppList()
        {
            // When the system list is not null, the result becomes that same list object and
            // third-party items are appended to it. GetCacheAppList builds a new List on each
            // call, so the cache itself is not changed.
            IList<AppDetail> list = new List<AppDetail>();

            //本地App
            var systemAppList = GetCacheAppList(true);
            if (systemAppList != null)
            {
                list = systemAppList;
            }

            //三方App
            var otherAppList = GetCacheAppList(false);
            if (otherAppList != null)
            {
                foreach (var item in otherAppList)
                {
                    list.Add(item);
                }
            }
            // Example: 40 system entries and 12 third-party entries give 52 items, system first;
            // if both reads return null the list is empty.
            return list;
        }
        #endregion

        #region About App Services

        /// <summary>
        /// 检测App是否符合升级的条件
        /// </summary>
        /// <returns></returns>
        public IList<AppDetail> GetAppList(bool isSysApp)
        {
            // Null when the device reported disconnected while waiting; otherwise a fresh list,
            // possibly empty.
            var cacheAppList = GetCacheAppList(isSysApp);

            //判断是否有可升级的App再获取可升级App，再逐次判断是否可以升级
            var upgradeAppList = GetUpdgradeAppList();
            if (cacheAppList != null && upgradeAppList != null && upgradeAppList.Count > 0)
            {
                
                // Nested loop: each cached entry whose package matches an upgradable app takes
                // that app's fields. This includes VersionName and ApkDownloadPath, which
                // GetCacheAppList never fills. AppProcess is not copied, so the progress read from
                // the AppProcess table stays.
                foreach (var up in upgradeAppList)
                {
                    foreach (var item in cacheAppList)
                    {
                        if (up.PackageName == item.PackageName)
                        {
                            item.VersionName = up.VersionName;
                            item.ApkDownloadPath = up.ApkDownloadPath;
                            item.AppName = up.AppName;
                            item.CurrentVersionCode = up.CurrentVersionCode;
                            item.CurrentVersionName = up.CurrentVersionName;
                            item.InstallLocation = up.InstallLocation;
                            item.IsInInternal = up.IsInInternal;
                            item.IsSystemApp = up.IsSystemApp;
                            item.LastUpdateTime = up.LastUpdateTime;
                            item.PackageName = up.PackageName;
                            item.Size = up.Size;
                            item.MoveAble = up.MoveAble;
                        }
                    }
                }

            }
            // Null only when disconnected; entries without an upgrade keep VersionName and
            // ApkDownloadPath at their defaults.
            return cacheAppList;
        }

        /// <summary>
        /// 从缓存中获取App
        /// </summary>
        /// <returns></returns>
        private IList<AppDetail> GetCacheAppList(bool isSysApp)
        {
            // Built fresh per call so callers can add to or edit the returned list without
            // touching the cached ServerResult.
            var list = new List<AppDetail>();
            try
            {
                ServerResult<IList<ServerAppDetail>> appman = null;
                // Polls every 1 ms. It returns null as soon as DeviceIsConnected is false, and
                // otherwise waits with no timeout until the requested key holds a value.
                while (appman == null)
                {
                    Thread.Sleep(1);
                    if (!DataCache<bool>.GetCache(DataCacheKey.DeviceIsConnected))
                    {
                        return null;
                    }
                    if (isSysApp)
                    {
                        appman = DataCache<ServerResult<IList<ServerAppDetail>>>.GetCache(DataCacheKey.SystemAppList);
                    }
                    else
                    {
                        appman = DataCache<ServerResult<IList<ServerAppDetail>>>.GetCache(DataCacheKey.OtherAppList);
                    }
                }

                // The removal edits the cached ServerResult's data in place, so the market package
                // is gone for every later reader of that key too.
                if (appman.data != null)
                {
                    try
                    {
                        // The market package is removed from appman.data before the list is built,
                        // so it never appears in the system or third-party lists.
                        // The cached list is shared: two removals at once dropped another app too.
                        lock (appman.data)
                        {
                            var marketApp = appman.data.FirstOrDefault(s => s.PackageName == "com.zalronia.market");
                            if (marketApp != null)
                            {
                                appman.data.Remove(marketApp);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed removal is only logged; the list is still built from data as it
                        // stands.
                        LoggingHelper.Error(ex.Message);
                    }
                    
                }

                // When IsSuccess is false the result is an empty list rather than null. If data is
                // null here, reading Count throws and the outer catch returns the empty list.
                if (appman.IsSuccess)
                {
                    for (int i = 0; i < appman.data.Count; i++)
                    {
                        //对象赋值
                        var serverAppDetail = appman.data[i];
                        // A new AppDetail per entry, so changes made to returned items do not
                        // reach the cached ServerAppDetail objects.
                        var appDetail = new AppDetail
                                            {
                                                AppName = serverAppDetail.AppName,
                                                CurrentVersionCode = serverAppDetail.CurrentVersionCode,
                                                CurrentVersionName = serverAppDetail.CurrentVersionName,
                                                InstallLocation = serverAppDetail.InstallLocation,
                                                IsInInternal = serverAppDetail.IsInInternal,
                                                IsSystemApp = serverAppDetail.IsSystemApp,
                                                LastUpdateTime = serverAppDetail.LastUpdateTime,
                                                PackageName = serverAppDetail.PackageName,
                                                Size = serverAppDetail.Size,
                                                MoveAble = serverAppDetail.MoveAble,
                                            };

                        //App的进度值从表中获取
                        var tempAppDetail = DataCollectionCache<AppDetail>.GetCollectionCache(DataCacheKey.AppProcess,
                                                                                              appDetail.PackageName);
                        // Progress is looked up by package name in the AppProcess collection
                        // cache; packages with no entry keep the default AppProcess.
                        if (tempAppDetail != null)
                        {
                            appDetail.AppProcess = tempAppDetail.AppProcess;
                        }
                        //过滤零字节的App
                        if (appDetail.Size!="0.00B")
                        {
                            // Only entries whose Size text is exactly "0.00B" are skipped; other
                            // spellings of zero, such as "0B", are kept.
                            list.Add(appDetail);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }


            // Any exception inside the try is swallowed and the items added before it are
            // returned, so a partial list is possible.
            return list;
        }

        /// <summary>
        /// 可升级App交给服务器分析
        /// </summary>
        /// <returns></returns>
        public IList<AppDetail> BaseGetCanUpdgradeAppList()
        {
            // Reports all local apps to the update server, keeps the server's answers that match a
            // local package, and stores them under UpdateAppList. Storing that key is what
            // releases any GetUpdgradeAppList caller waiting on it.
            IList<WebAppDetail> serverResult = new List<WebAppDetail>();
            //第0步，提交给服务器分析升级
            var uploadInfo = new WebUploadAppDetail() { imei = "", apkSum = "", apkInfo = new List<string[]>() };
            // Blocks until both app lists are cached or the device disconnects.
            var baseGetAllAppList = BaseGetAllAppList();
            for (var i = 0; i < baseGetAllAppList.Count; i++)
            {
                var item = baseGetAllAppList[i];

                // Each app is sent as a four-string array in this order: package name, version
                // name, version code as text, app name.
                var app = new[] { item.PackageName, item.CurrentVersionName, item.CurrentVersionCode.ToString(), item.AppName };
                uploadInfo.apkInfo.Add(app);
            }

            //第1步，获取所有可升级App列表
            var appList = new List<AppDetail>();

            // A synchronous HTTP call despite its name; a network failure gives an empty list,
            // which leads to an empty upgrade list below.
            serverResult = GetUpgradeAppAsync(uploadInfo);
            if (serverResult != null && serverResult.Count > 0)
            {
                foreach (var webAppDetail in serverResult)
                {
                    // Server entries are matched to local apps by package name; entries with no
                    // local match are dropped.
                    var appDetail = baseGetAllAppList.FirstOrDefault(i => i.PackageName == webAppDetail.packageName);
                    // A new object, so the upgrade list does not share AppDetail instances with
                    // the list built above.
                    var app = new AppDetail();

                    if (appDetail != null)
                    {
                        app.VersionName = webAppDetail.versionName;
                        app.ApkDownloadPath = webAppDetail.apkDownloadPath;
                        app.AppName = appDetail.AppName;
                        app.CurrentVersionCode = appDetail.CurrentVersionCode;
                        app.CurrentVersionName = appDetail.CurrentVersionName;
                        app.InstallLocation = appDetail.InstallLocation;
                        app.IsInInternal = appDetail.IsInInternal;
                        app.IsSystemApp = appDetail.IsSystemApp;
                        app.LastUpdateTime = appDetail.LastUpdateTime;
                        app.PackageName = appDetail.PackageName;
                        app.Size = appDetail.Size;
                        app.MoveAble = appDetail.MoveAble;
                        // Only the first entry per package is kept, whether a repeat comes from
                        // the server or from a package present in both local lists.
                        if (appList.FirstOrDefault(s=>s.PackageName==app.PackageName)==null)
                        {
                            appList.Add(app);
                        }
                    }
                }


            }
            // Stored even when empty, so waiting readers are released with an empty list instead
            // of blocking.
            DataCache<IList<AppDetail>>.AddCache(DataCacheKey.UpdateAppList, appList);
            // Returns what the cache holds for the key right after the store, so callers share the
            // cached list object.
            return DataCache<IList<AppDetail>>.GetCache(DataCacheKey.UpdateAppList);
        }

        /// <summary>
        /// 获取可升级App
        /// 先取来可升级列表，根据升级列表取得App进度，从而在UI上显示。
        /// </summary>
        /// <returns></returns>
        public IList<AppDetail> GetUpdgradeAppList()
        {
            // Returns the cached upgrade list minus ignored apps, with each entry's progress
            // refreshed from the AppProcess cache.
            var list = new List<AppDetail>();
            var canUpgradeAppList = DataCache<IList<AppDetail>>.GetCache(DataCacheKey.UpdateAppList);
            // Unlike GetCacheAppList this loop has no disconnect check: it waits until the key is
            // set, however long that takes.
            while (canUpgradeAppList == null)
            {
                Thread.Sleep(1);
                canUpgradeAppList = DataCache<IList<AppDetail>>.GetCache(DataCacheKey.UpdateAppList);
            }
            #region 核心思想:可升级的程序可能会被卸载，所以需要重新获得本地App和可升级App进行比较，取出被卸载的App。
            IList<ServerAppDetail> deleteAppModelList = new List<ServerAppDetail>();
            // Null-conditional: with no phone information cached, the ignore table is not read and
            // nothing is filtered by it.
            var phone = DataCache<ServerResult<ServerAboutPhone>>.GetCache(DataCacheKey.PhoneInformation)?.data;
            if (phone != null)
            {
                var imei = phone.IMEI;
                // This per-IMEI table is the one IgnoreApp writes, so it holds the packages the
                // user chose to ignore.
                deleteAppModelList = LocalDbHelper.GetList<ServerAppDetail>(imei);  
            }

            // The items are the cached objects themselves, so setting AppProcess here also changes
            // the cached upgrade list.
            foreach (var item in canUpgradeAppList)
            {
                var appinfo = DataCollectionCache<AppDetail>.GetCollectionCache(DataCacheKey.AppProcess, item.PackageName);
                if (appinfo != null)
                {
                    item.AppProcess = appinfo.AppProcess;
                }
                else
                {
                    // A package with no progress entry is shown as waiting to download.
                    item.AppProcess = AppProcess.WaitingDownload;
                }

                //过滤已经卸载的App
                if (!item.IsIgnore)
                {
                    // An app is dropped when its IsIgnore flag is set or its package appears in
                    // the per-IMEI table.
                    if (deleteAppModelList.FirstOrDefault(i => i.PackageName == item.PackageName) == null)
                    {
                        list.Add(item);
                    }
                }

            }


            #endregion

            return list;
        }

        /// <summary>
        /// 获取忽略的应用
        /// </summary>
        /// <returns></returns>
        public IList<AppDetail> GetIgnoreAppsAppList()
        {
            // Does not wait: when the upgrade list is not cached or is empty, an empty list is
            // returned.
            var list = new List<AppDetail>();
            var canUpgradeAppList = DataCache<IList<AppDetail>>.GetCache(DataCacheKey.UpdateAppList);
            if (canUpgradeAppList != null && canUpgradeAppList.Count > 0)
            {
                foreach (var item in canUpgradeAppList)
                {
                    var appinfo = DataCollectionCache<AppDetail>.GetCollectionCache(DataCacheKey.AppProcess, item.PackageName);
                    if (appinfo != null)
                    {
                        item.AppProcess = appinfo.AppProcess;
                    }
                    // Phone information and the per-IMEI table are read again for every item in
                    // the upgrade list.
                    var phone = DataCache<ServerResult<ServerAboutPhone>>.GetCache(DataCacheKey.PhoneInformation).data;
                    if (phone != null)
                    {
                        var imei = phone.IMEI;
                        var deleteAppModelList = LocalDbHelper.GetList<ServerAppDetail>(imei);  
                        var deleApp = deleteAppModelList.FirstOrDefault(i => i.PackageName == item.PackageName);
                        if (deleApp != null)
                        {
                            // Sets the flag on the cached object, so GetUpdgradeAppList then
                            // excludes this app by its flag as well as by the table.
                            item.IsIgnore = true;
                            list.Add(item);
                        }
                    }
                    
                }
            }

            return list;
        }

        #region BaseService
        /// <summary>
        /// 获取可升级程序
        /// </summary>
        /// <returns></returns>
        public IList<WebAppDetail> GetUpgradeAppAsync(WebUploadAppDetail _webUploadAppDetail)
        {
            // The request body is built as JSON, then UTF-8, then GZip, then Base64, then
            // URL-encoded, and sent as the checkUpdate field next to a fixed appChannel value.
            var url = Model.AppConfig.CheckUpdateApp;
            var uploadData = JsonHelper.Serialize(_webUploadAppDetail);
            var compressString = GZipCompressString(uploadData);
            var enData = HttpUtility.UrlEncode(compressString);
            var client = new HttpWebClient();
            String dataString;
            try
            {
                // Any exception from the request becomes an empty string, which yields an empty
                // list below.
                dataString = client.RequestData(url, "appChannel=snsuit&checkUpdate=" + enData);
            }
            catch (Exception)
            {
                dataString = String.Empty;
            }

            IList<WebAppDetail> udAppDetailDLIst;
            if (String.IsNullOrEmpty(dataString))
            {
                udAppDetailDLIst = new List<WebAppDetail>();
            }
            else
            {
                var httpDateDecode = HttpUtility.UrlDecode(dataString);
                // The response is URL-decoded and parsed as JSON; a parse exception is not caught
                // here and reaches the caller.
                udAppDetailDLIst = JsonHelper.Deserialize<IList<WebAppDetail>>(httpDateDecode);
            }

            return udAppDetailDLIst;
        }

        /// <summary>
        /// 根据推荐列表获取精品程序
        /// </summary>
        /// <returns></returns>
        public IList<WebAppDetail> GetEssenceAppAsync()
        {
            // Same request and parse path as the upgrade check, but with an empty body.
            var url = Model.AppConfig.EssenceApp;
            var client = new HttpWebClient();
            String dataString;
            try
            {
                dataString = client.RequestData(url, "");
            }
            catch (Exception)
            {
                dataString = String.Empty;
            }

            IList<WebAppDetail> udAppDetailDLIst;
            if (String.IsNullOrEmpty(dataString))
            {
                udAppDetailDLIst = new List<WebAppDetail>();
            }
            else
            {
                var httpDateDecode = HttpUtility.UrlDecode(dataString);
                udAppDetailDLIst = JsonHelper.Deserialize<IList<WebAppDetail>>(httpDateDecode);
            }

            return udAppDetailDLIst;
        }

        /// <summary>
        /// 根据推荐列表获取推荐程序
        /// </summary>
        /// <returns></returns>
        public IList<WebRecommendApp> GetRecommendAppAsync(String pageNum, String pageSize)
        {
            String url = Model.AppConfig.RecommondApp;
            var client = new HttpWebClient();
            // Both values are passed through as given; for example "2" and "20" give
            // "page=2&limit=20".
            String requestParameter = "page=" + pageNum + "&limit=" + pageSize;
            String dataString;
            try
            {
                dataString = client.RequestData(url, requestParameter);
            }
            catch (Exception)
            {
                dataString = String.Empty;
            }            
            IList<WebRecommendApp> retultRecommendAppList;
            if (String.IsNullOrEmpty(dataString))
            {
                retultRecommendAppList = new List<WebRecommendApp>();
            }
            else
            {
                var httpDateDecode = HttpUtility.UrlDecode(dataString);
                retultRecommendAppList = JsonHelper.Deserialize<IList<WebRecommendApp>>(httpDateDecode);
            }            
            return retultRecommendAppList;
        }
        #endregion

        #region App管理
        /// <summary>
        /// 上传App
        /// </summary>
        /// <returns></returns>
        public InstallMessage MoveApp(AppDetail appDetail)
        {
            // The lock is static, so moves from every instance run one at a time, each pulling an
            // APK and then calling ADBManager.
            lock (moveAppLock)
            {
                // The APK is first copied from the device to the temp directory, then that path
                // and the app's current IsInInternal flag go to ADBManager.MoveApp.
                String fileFul = GetApkByPackageName(appDetail);
                string ret = ADBManager.MoveApp(fileFul, appDetail.IsInInternal);
                // The storage-full text is checked before "Success", so output containing both
                // maps to InternalMemoryIsFull; any other output is a failure.
                if (ret.Contains("INSTALL_FAILED_INSUFFICIENT_STORAGE"))
                {
                    return InstallMessage.InternalMemoryIsFull;
                }
                else if (ret.Contains("Success"))
                {
                    return InstallMessage.InstallSuccess;
                }
                else
                {
                    return InstallMessage.InstallFailure;
                }

            }
        }

        /// <summary>
        /// 用来表示锁的一个对象
        /// </summary>
        private static object moveAppLock = new object();

        /// <summary>
        /// 卸载App时使用的锁对象
        /// </summary>
        public static object lockobj = new object();

        /// <summary>
        /// Builds the path as the temp directory plus the trimmed package name plus ".apk", with no
        /// separator added. For example "C:\tmp\" and " a.b " give "C:\tmp\a.b.apk". The socket
        /// call still receives the untrimmed name.
        /// </summary>
        public string GetApkByPackageName(AppDetail appDetail)
        {
            var getPath = Model.AppConfig.UpdateAppDownFilesTempDirectoryPath;
            var fileFul = getPath + appDetail.PackageName.Trim() + ".apk";
            Appinfo.SocketGetApkByPageName(appDetail.PackageName, fileFul);
            return fileFul;
        }


        /// <summary>
        /// GZip压缩字符串　　  
        /// </summary>
        /// <param name="rawString">需要压缩的字符串</param>
        /// <returns></returns>
        public static string GZipCompressString(string rawString)
        {
            // Null or empty input gives an empty string rather than a compressed empty payload.
            if (string.IsNullOrEmpty(rawString) || rawString.Length == 0)
            {
                return "";
            }
            else
            {
                // Example: "{}" becomes 2 UTF-8 bytes, which are GZip-compressed, and the
                // compressed bytes are returned as Base64 text.
                byte[] rawData = System.Text.Encoding.UTF8.GetBytes(rawString.ToString());
                byte[] zippedData = Compress(rawData);
                return Convert.ToBase64String(zippedData);
            }
        }

        /// <summary>
        /// GZip压缩字节数组
        /// </summary>
        /// <param name="rawData">需要压缩的字节数组</param>
        /// <returns></returns>
        public static byte[] Compress(byte[] rawData)
        {
            MemoryStream ms = new MemoryStream();
            // leaveOpen is true so the MemoryStream can still be read after the GZip stream is
            // closed.
            GZipStream compressedzipStream = new GZipStream(ms, CompressionMode.Compress, true);
            compressedzipStream.Write(rawData, 0, rawData.Length);
            // Closing flushes the remaining compressed data and the GZip footer; calling ToArray
            // before this would return an incomplete stream.
            compressedzipStream.Close();
            return ms.ToArray();
        }

        /// <summary>
        /// 升级App
        /// </summary>
        /// <param name="appDetail"></param>
        /// <returns></returns>
        public bool UpgradeApp(AppDetail appDetail)
        {
            // True only when ADBManager's output text contains "Success"; any other output counts
            // as a failure.
            var installerlocation = ADBManager.UpdateApp(appDetail.PackageName);
            if (installerlocation.Contains("Success"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region despard Unsb Application 

        /// <summary>
        /// 卸载App
        /// </summary>
        /// <returns></returns>
        public bool UninstallApp(AppDetail appDetail)
        {
            // Public and static, so any code locking lockobj is serialized with uninstalls.
            lock (lockobj)
            {
                string result = ADBManager.UninstallApp(appDetail.PackageName);
                if (result.Contains("Success"))
                {
                    return true;
                }
                else
                {
                    return false;
                }              
            }        
        }
        /// <summary>
        /// 忽略App
        /// </summary>
        /// <param name="appDetail"></param>
        /// <returns></returns>
        public bool IgnoreApp(AppDetail appDetail)
        {
            //【1】缓存当前选择App
            IList<ServerAppDetail> deleteAppModelList = new List<ServerAppDetail>();
            // Loads the per-IMEI ignore table. Unlike GetUpdgradeAppList, this reads .data without
            // a null-conditional.
            var phone = DataCache<ServerResult<ServerAboutPhone>>.GetCache(DataCacheKey.PhoneInformation).data;
            if (phone != null)
            {
                var imei = phone.IMEI;
                deleteAppModelList = LocalDbHelper.GetList<ServerAppDetail>(imei);
            }
            //【2】检查应用程序是否已经缓存，如果存在则需要取反，不存在则需要缓存到数据库。
            var canUpgradeAppList = DataCache<IList<AppDetail>>.GetCache(DataCacheKey.UpdateAppList);
            // For the matching cached upgrade entry, IsIgnore is flipped. A row already in the
            // table is deleted (un-ignore), and a missing one is saved (ignore). Packages not in
            // the upgrade list leave the table alone and still return true.
            foreach (var item in canUpgradeAppList)
            {
                if (appDetail.PackageName == item.PackageName)
                {
                    item.IsIgnore = !item.IsIgnore;
                    //【3】操作缓存
                    var tempappDetail = new ServerAppDetail()
                    {
                        AppName = appDetail.AppName,
                        CurrentVersionCode = appDetail.CurrentVersionCode,
                        CurrentVersionName = appDetail.CurrentVersionName,
                        InstallLocation = appDetail.InstallLocation,
                        IsInInternal = appDetail.IsInInternal,
                        IsSystemApp = appDetail.IsSystemApp,
                        LastUpdateTime = appDetail.LastUpdateTime,
                        PackageName = appDetail.PackageName,
                        Size = appDetail.Size,
                        MoveAble = appDetail.MoveAble
                    };
                    var DelApp = deleteAppModelList.FirstOrDefault(i => i.PackageName == appDetail.PackageName);
                    if (DelApp != null)
                    {
                        var phone1 = DataCache<ServerResult<ServerAboutPhone>>.GetCache(DataCacheKey.PhoneInformation).data;
                        if (phone1 != null)
                        {
                            var imei = phone1.IMEI;
                            // A return of 0 moves on to the next item and ends in true; any other
                            // value returns false, after IsIgnore has already been flipped in the
                            // cache.
                            if (LocalDbHelper.Delete<ServerAppDetail>(DelApp, imei) == 0)
                            {
                                continue;
                            }
                            else
                            {
                                return false;
                            }   
                        }

                        
                    }
                    else
                    {
                        var phone1 = DataCache<ServerResult<ServerAboutPhone>>.GetCache(DataCacheKey.PhoneInformation).data;
                        if (phone1 != null)
                        {
                            var imei = phone1.IMEI;
                            // Saves the snapshot built from the argument, not from the cached
                            // entry.
                            LocalDbHelper.Save(tempappDetail, imei);  
                        }

                    }
                }
            }
            // Also reached when no cached entry matched the package.
            return true;
        }

        #endregion


        /// <summary>
        /// 远程刷新会话缓存
        /// </summary>
        public void RefreshAppDataCache()
        {
            // BaseGetAppList returns at once; BaseGetCanUpdgradeAppList then waits in
            // GetCacheAppList until the lists are stored again or the device disconnects.
            BaseGetAppList();
            BaseGetCanUpdgradeAppList();
        }

        /// <summary>
        /// 用户手动刷新App
        /// 先清理本地缓存，然后再重新获得App
        /// </summary>
        public void ReGetAppData()
        {
            // Once these keys are removed, readers of the lists block again until the refresh
            // below stores new data. One refresh at a time: after installs at once, overlapping
            // refreshes stored lists read before the later installs last.
            lock (_lockReGetAppData)
            {
                // Both app lists and the upgrade list are cleared before the refresh starts.
                DataCache<ServerResult<IList<ServerAppDetail>>>.RemoveCache(DataCacheKey.SystemAppList);
                DataCache<ServerResult<IList<ServerAppDetail>>>.RemoveCache(DataCacheKey.OtherAppList);
                DataCache<IList<AppDetail>>.RemoveCache(DataCacheKey.UpdateAppList);
                // Called on the shared Factory instance rather than this object, while the static
                // lock is still held.
                Factory.iAppManageService.RefreshAppDataCache();
            }
        }




        /// <summary>
        /// 移除当前升级包里的某个App
        /// </summary>
        /// <param name="appdetail"></param>
        public void RemoveUpgradeAppCache(AppDetail appdetail)
        {
            // Removes the first entry with the given package from the cached upgrade list in
            // place; does nothing when the list is not cached.
            var canUpgradeAppList = DataCache<IList<AppDetail>>.GetCache(DataCacheKey.UpdateAppList);

            //移除在升级程序中的应用程序
            if (canUpgradeAppList != null)
            {
                var tempServerAppDetail = canUpgradeAppList.FirstOrDefault(i => i.PackageName == appdetail.PackageName);
                if (tempServerAppDetail != null)
                {
                    canUpgradeAppList.Remove(tempServerAppDetail);
                }
            }
        }

        /// <summary>
        /// 更新应用程序
        /// </summary>
        /// <param name="appdetail"></param>
        public void UpdateAppCache(AppDetail appdetail)
        {
            // Updates the matching cached ServerAppDetail in place, searching the third-party list
            // first and the system list only when no third-party entry matched. The next
            // GetCacheAppList call builds its items from the changed values.
            var sucessFlag = false;
            var otherApplist = DataCache<ServerResult<IList<ServerAppDetail>>>.GetCache(DataCacheKey.OtherAppList);
            // Not cached while ReGetAppData reads the lists again (after each install), and that
            // read brings the change.
            if (otherApplist == null)
            {
                return;
            }
            foreach (var item in otherApplist.data)
            {
                if (item.PackageName == appdetail.PackageName)
                {
                    item.AppName = appdetail.AppName;
                    item.CurrentVersionCode = appdetail.CurrentVersionCode;
                    item.CurrentVersionName = appdetail.CurrentVersionName;
                    item.InstallLocation = appdetail.InstallLocation;
                    item.IsInInternal = appdetail.IsInInternal;
                    item.IsSystemApp = appdetail.IsSystemApp;
                    item.LastUpdateTime = appdetail.LastUpdateTime;
                    item.PackageName = appdetail.PackageName;
                    item.Size = appdetail.Size;
                    item.MoveAble = appdetail.MoveAble;
                    sucessFlag = true;
                    break;
                }
            }
            if (!sucessFlag)
            {

                // Reached only when no third-party entry matched; at most the first system entry
                // with that package is updated.
                var systemAppList = DataCache<ServerResult<IList<ServerAppDetail>>>.GetCache(DataCacheKey.SystemAppList);
                foreach (var item in systemAppList.data)
                {
                    if (item.PackageName == appdetail.PackageName)
                    {
                        item.AppName = appdetail.AppName;
                        item.CurrentVersionCode = appdetail.CurrentVersionCode;
                        item.CurrentVersionName = appdetail.CurrentVersionName;
                        item.InstallLocation = appdetail.InstallLocation;
                        item.IsInInternal = appdetail.IsInInternal;
                        item.IsSystemApp = appdetail.IsSystemApp;
                        item.LastUpdateTime = appdetail.LastUpdateTime;
                        item.PackageName = appdetail.PackageName;
                        item.Size = appdetail.Size;
                        item.MoveAble = appdetail.MoveAble;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 从缓存中移除某个App
        /// </summary>
        /// <param name="appdetail"></param>
        public void RemoveAppCache(AppDetail appdetail)
        {
            // Removes the first match from the third-party list, or else from the system list.
            // When nothing matches, result stays null and Remove finds nothing to remove.
            var flag = false;
            ServerAppDetail result = null;
            var otherApplist = DataCache<ServerResult<IList<ServerAppDetail>>>.GetCache(DataCacheKey.OtherAppList);
            foreach (var item in otherApplist.data)
            {
                if (item.PackageName == appdetail.PackageName)
                {
                    result = item;
                    flag = true;
                    break;
                }
            }
            otherApplist.data.Remove(result);


            if (!flag)
            {
                var systemAppList = DataCache<ServerResult<IList<ServerAppDetail>>>.GetCache(DataCacheKey.SystemAppList);
                foreach (var item in systemAppList.data)
                {
                    if (item.PackageName == appdetail.PackageName)
                    {
                        result = item;
                        break;
                    }
                }
                systemAppList.data.Remove(result);
            }
        }

        /// <summary>
        /// 往缓存中增加某个App
        /// </summary>
        /// <param name="appdetail"></param>
        public void AddAppCache(AppDetail appdetail)
        {
            // A package already in the cached system list is left out, so it never appears in both
            // lists through this method.
            var cacheAppList = DataCache<ServerResult<IList<ServerAppDetail>>>.GetCache(DataCacheKey.SystemAppList);
            //判断该程序是系统级的，则不允许添加缓存
            if (appdetail.PackageName != null)
                if (cacheAppList != null)
                {
                    var i = cacheAppList.data.FirstOrDefault(j => j.PackageName == appdetail.PackageName);
                    if (i != null)
                    {
                        return;
                    }
                }

            var otherAppList = DataCache<ServerResult<IList<ServerAppDetail>>>.GetCache(DataCacheKey.OtherAppList);
            if (otherAppList == null)
            {
                // A new result created here is only local; it is not stored back into DataCache by
                // this method.
                otherAppList = new ServerResult<IList<ServerAppDetail>>();
            }
            var tempappdetail = new ServerAppDetail
                                    {
                                        AppName = appdetail.AppName,
                                        CurrentVersionCode =
                                            appdetail.CurrentVersionCode,
                                        CurrentVersionName =
                                            appdetail.CurrentVersionName,
                                        InstallLocation = appdetail.InstallLocation,
                                        IsInInternal = appdetail.IsInInternal,
                                        IsSystemApp = appdetail.IsSystemApp,
                                        LastUpdateTime = appdetail.LastUpdateTime,
                                        PackageName = appdetail.PackageName,
                                        Size = appdetail.Size,
                                        MoveAble = appdetail.MoveAble,
                                    };
            // Appended with no check against existing third-party entries, so adding a package
            // already present gives two entries.
            otherAppList.data.Add(tempappdetail);
        }


        /// <summary>
        /// 根据包名取得应用程序
        /// </summary>
        /// <param name="pageName"></param>
        /// <returns></returns>
        public AppDetail GetAppByPageName(string pageName)
        {
            // Looks in the third-party list first, then the system list. Each GetCacheAppList call
            // may block until its list is cached, and only the argument is trimmed, not the stored
            // names.
            AppDetail appModel = null;
            var systemAppList = GetCacheAppList(false);
            if (systemAppList != null && systemAppList.Count > 0)
            {
                appModel = systemAppList.FirstOrDefault(s => s.PackageName == pageName.Trim());
            }
            if (appModel == null)
            {
                systemAppList = GetCacheAppList(true);
                if (systemAppList != null)
                {
                    appModel = systemAppList.FirstOrDefault(s => s.PackageName == pageName.Trim());
                }
            }
            return appModel;
        }



        #endregion
    }
}
