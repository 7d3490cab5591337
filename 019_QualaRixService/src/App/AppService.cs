/*
 * Sits between callers and the app data service. It turns server results into client results and
 * starts install, uninstall, move and update downloads. GetAppList chains several steps: load the
 * phone's app list, drop the market app, check a web endpoint for updates, store the lists in the
 * shared AppContext and publish a PhoneCommunicateEvent. All shared state lives in the AppContext
 * instance resolved through ServiceLocator. Several Task-returning methods do their work on the
 * calling thread and return a task wrapping the finished value, so awaiting them gives no extra
 * concurrency. The update check sends JSON that is GZip-compressed, Base64-encoded and
 * URL-encoded, in that order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Microsoft.Practices.Prism.Events;
using CommonServiceLocator;
using QualaRix.Common;
using QualaRix.Common.Tools;
using QualaRix.DataService.App;
using QualaRix.IDataService.App;
using QualaRix.IService;
using QualaRix.IService.App;
using QualaRix.IService.DefineEvents;
using QualaRix.IService.TaskCenter;
using QualaRix.Model.Client;
using QualaRix.Model.Client.DefineEventArgs;
using QualaRix.Model.Server;

namespace QualaRix.Service.App
{
    /// <summary>
    /// 应用后台服务
    /// </summary>
    public class AppService : IAppService
    {
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// 应用数据服务接口实例
        /// </summary>
        IAppDataService iAppDataService;

        /// <summary>
        /// 构造函数
        /// </summary>
        public AppService()
        {

            // The data service is created here rather than injected, so every AppService owns its
            // own AppDataService.
            iAppDataService = new AppDataService();
        }

        /// <summary>
        /// 获取手机上的应用列表
        /// </summary>
        /// <param name="isSysApp">true获取系统应用列表，false获取非系统应用列表</param>
        /// <returns>返回应用列表</returns>
        public Task<ClientResult<ObservableCollection<AppDetail>>> GetAppListAsync(bool isSysApp)
        {
            // If the server call fails, the result keeps its defaults and Data stays null, which
            // GetAppList treats as "stop". On success, Data is always a collection, empty when the
            // server sent null or no items.
            ClientResult<ObservableCollection<AppDetail>> result = new ClientResult<ObservableCollection<AppDetail>>();
            ServerResult<IList<ServerAppDetail>> serResult = iAppDataService.GetAppListAsync(isSysApp);
            if (serResult.IsSuccess)
            {
                result.Msg = serResult.msg;
                result.Result = serResult.result;
                ObservableCollection<AppDetail> appDetailList = new ObservableCollection<AppDetail>();
                if (serResult.data != null && serResult.data.Count > 0)
                {
                    // Only the listed fields are copied. versionName and apkDownloadPath stay
                    // unset here and are filled later by GetAppList for apps the update check
                    // reports.
                    foreach (ServerAppDetail appDetail_ in serResult.data)
                    {
                        AppDetail appDetail = new AppDetail();
                        appDetail.appName = appDetail_.appName;
                        appDetail.currentVersionCode = appDetail_.currentVersionCode;
                        appDetail.currentVersionName = appDetail_.currentVersionName;
                        appDetail.installLocation = appDetail_.installLocation;
                        appDetail.isInInternal = appDetail_.isInInternal;
                        appDetail.isSystemApp = appDetail_.isSystemApp;
                        appDetail.lastUpdateTime = appDetail_.lastUpdateTime;
                        appDetail.packageName = appDetail_.packageName;
                        appDetail.size = appDetail_.size;
                        appDetail.moveAble = appDetail_.moveAble;
                        appDetailList.Add(appDetail);
                    }
                }
                result.Data = appDetailList;
            }
            // The list is already built; the task only hands back the finished result.
            return Task.Factory.StartNew<ClientResult<ObservableCollection<AppDetail>>>(() => { return result; });
        }

        /// <summary>
        /// 获取应用图标
        /// </summary>
        /// <param name="str">应用本地路径或应用网络应用路径</param>
        /// <returns>应用图标</returns>
        public System.Windows.Media.Imaging.BitmapImage GetAppIconAsync(string str)
        {
            return iAppDataService.GetAppIconAsync(str);
        }

        /// <summary>
        /// 安装应用
        /// </summary>
        /// <param name="str">APK包名</param>
        /// <returns>true 成功; false 失败</returns>
        public Task<ClientResult<bool>> InstallApp(string str)
        {
            ClientResult<bool> result = new ClientResult<bool>();
            try
            {
                // .Result blocks until the data service's task completes. Any exception, including
                // one it wraps in an AggregateException, lands in the catch and its message is
                // kept in Msg.
                ServerResult<bool> serResult = this.iAppDataService.InstallApp(str).Result;
                result.Data = serResult.data;
                result.Msg = null;
                result.Result = 0;
            }
            catch (Exception ex)
            {
                result.Msg = ex.Message;
                result.Result = 0;
            }

            return Task.Factory.StartNew<ClientResult<bool>>(() => { return result; });
        }

        /// <summary>
        /// 更新应用
        /// </summary>
        /// <param name="appDetail">应用信息</param>
        public void UpdateApp(AppDetail appDetail)
        {
            // apkDownloadPath is set by GetAppList only for apps the update check returned, so
            // apps without an update are ignored here.
            string apkPath = appDetail.apkDownloadPath;

            if (string.IsNullOrEmpty(apkPath))
            {
                return;
            }

            // The download service is resolved and the task queued on a background thread. The
            // method returns before the task is added, and failures there do not reach the caller.
            Task.Factory.StartNew(() =>
            {
                ServiceLocator.Current.GetInstance<IService.TaskCenter.IAppDownloadService>().AddDownloadTask(appDetail, false);
            });
        }

        /// <summary>
        /// 卸载应用
        /// </summary>
        /// <param name="str">应用Id</param>
        /// <returns>true 成功; false 失败</returns>
        public Task<ClientResult<bool>> UninstallApp(string str)
        {
            ClientResult<bool> result = new ClientResult<bool>();
            try
            {
                // Result is 0 when the data service call completes and 1 when it throws, with the
                // exception message in Msg.
                ServerResult<bool> serResult = this.iAppDataService.UninstallApp(str).Result;
                result.Data = serResult.data;
                result.Msg = null;
                result.Result = 0;
            }
            catch (Exception ex)
            {
                result.Result = 1;
                result.Msg = ex.Message;
            }

            return Task.Factory.StartNew<ClientResult<bool>>(() => { return result; });
        }

        /// <summary>
        /// 移动应用
        /// </summary>
        /// <param name="appDetail">移动应用描述信息</param>
        /// <returns>返回移动操作返回的消息</returns>
        public string  MoveApp(AppDetail appDetail)
        {
            // The message from the data service is passed through unchanged.
            return iAppDataService.MoveApp(appDetail);
        }

        /// <summary>
        /// 获取手机硬件信息
        /// </summary>
        /// <returns>返回手机硬件信息</returns>
        public AboutPhone GetAboutPhoneInfo()
        {
            AboutPhone aboutPhone = null;
            try
            {
                // Phone info cached in AppContext is preferred. Otherwise it is fetched from the
                // phone and cast to AboutPhone, but it is not stored back in AppContext, so later
                // calls fetch again. Any exception is logged and null is returned.
                if (ServiceLocator.Current.GetInstance<AppContext>().AboutPhoneInfo != null)
                {
                    aboutPhone = ServiceLocator.Current.GetInstance<AppContext>().AboutPhoneInfo;
                }
                else
                {
                    ServerResult<ServerAboutPhone> result = Communicate.Baseinfo.AboutPhoneAction();
                    aboutPhone = (AboutPhone)result.data;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.Error("获取手机硬件信息服务异常", ex, true);
            }
            return aboutPhone;
        }

        /// <summary>
        /// 异步获取可更新的应用
        /// </summary>
        /// <param name="_webUploadAppDetail">No.14.检查可升级应用的传入参数web上传应用详细信息</param>
        /// <returns>No.14.checkUpdate(检查可升级应用)接口的返回值list(WebAppDetail)</returns>
        public Task<List<WebAppDetail>> GetUpdateAppAsync(WebUploadAppDetail _webUploadAppDetail)
        {
            //从web获取可更新的应用信息
            List<WebAppDetail> updateApps = null;
            // The body is built in steps: serialize to JSON, then GZip and Base64 encode (ps2),
            // then URL-encode (ps3), then append to the fixed query prefix. URL-encoding is needed
            // because Base64 output can contain '+', '/' and '=', which a form body would
            // otherwise misread.
            string strRequestUrl = AppConfig.CheckUpdateApp;
            string jsonStr = JsonHelper.Serialize(_webUploadAppDetail);
            string ps1 = "appChannel=evlaro&checkUpdate=";
            string ps2 = GZipCompressString(jsonStr);

            string ps3 = HttpUtility.UrlEncode(ps2);

            HttpWebClient reqObj = new HttpWebClient();
            string strResponseResult;
            try
            {
                // This request runs synchronously on the caller's thread; the returned task only
                // wraps its outcome.
                strResponseResult = reqObj.RequestData(strRequestUrl, ps1 + ps3);
            }
            catch (Exception)
            {
                // A failed request shows a "network error" message box and is treated like an
                // empty reply, so callers get an empty list instead of an exception.
                strResponseResult = string.Empty;
                ServiceLocator.Current.GetInstance<IMessageBoxService>().Show("网络异常！", true);
            }

            if (string.IsNullOrEmpty(strResponseResult))
            {
                updateApps = new List<WebAppDetail>();
            }
            else
            {
                // The reply is URL-decoded before JSON parsing. GetAppList still checks the parsed
                // list for null and empty.
                string str = HttpUtility.UrlDecode(strResponseResult);
                updateApps = JsonHelper.Deserialize<List<WebAppDetail>>(str);
            }
            return Task.Factory.StartNew<List<WebAppDetail>>(() => { return updateApps; });
        }

        /// <summary>
        /// value true loads system apps into SysAppList, and false loads user apps into MyAppList.
        /// The method blocks on both the list fetch and the update check, so it should not run on
        /// the UI thread. If the list fetch yields no data, it returns early and publishes no
        /// event.
        /// </summary>
        public void GetAppList(bool value)
        {
            //获取手机上的应用列表
            var appList = GetAppListAsync(value);
            ClientResult<ObservableCollection<AppDetail>> appResultClient = appList.Result;
            if (appResultClient.Data == null)
            {
                return;
            }

            //剔除应用商店的应用
            AppDetail appMarket = appResultClient.Data.FirstOrDefault(i =>
                i.packageName == "com.zalronia.market");
            // Only the first entry with the market package name is removed.
            if (appMarket != null)
            {
                appResultClient.Data.Remove(appMarket);
            }

            // This is the same collection as appResultClient.Data, so the version and download
            // fields set below appear in the list stored in AppContext.
            ObservableCollection<AppDetail> localAppList = appResultClient.Data;

            //获取可更新的应用
            WebUploadAppDetail _webUploadAppDetail = new WebUploadAppDetail();
            // When no phone info is cached, imei is left at its default; an empty IMEI is sent as
            // "".
            if (ServiceLocator.Current.GetInstance<AppContext>().AboutPhoneInfo != null)
            {
                string imei = ServiceLocator.Current.GetInstance<AppContext>().AboutPhoneInfo.IMEI;
                if (string.IsNullOrEmpty(imei))
                {
                    _webUploadAppDetail.imei = "";
                }
                else
                {
                    _webUploadAppDetail.imei = imei;
                }
            }

            _webUploadAppDetail.apkSum = "";
            _webUploadAppDetail.apkInfo = new List<string[]>();
            // Each app becomes a four-string entry: package name, version name, version code as
            // text and app name. For example, version code 12 is sent as "12".
            for (int i = 0; i < localAppList.Count; i++)
            {
                AppDetail appDetail = localAppList[i];
                string[] appdetailStr = new string[4]
                        {
                            appDetail.packageName,
                            appDetail.currentVersionName,
                            appDetail.currentVersionCode.ToString(),
                            appDetail.appName
                        };
                _webUploadAppDetail.apkInfo.Add(appdetailStr);
            }

            // Status is LOADING for the duration of the web check and LOADED afterwards, even when
            // no updates came back or the request failed.
            ServiceLocator.Current.GetInstance<AppContext>().GetUpdateAppStatus =
                AppContext.GetDataStatus.LOADING;

            var updateAppList = GetUpdateAppAsync(_webUploadAppDetail).Result;
            if (updateAppList != null && updateAppList.Count > 0)
            {
                foreach (WebAppDetail webAppDetail in updateAppList)
                {
                    // Matching is by package name. Web entries with no local app are skipped.
                    AppDetail appDetail = localAppList.FirstOrDefault(i => i.packageName == webAppDetail.packageName);
                    if (appDetail != null)
                    {
                        appDetail.versionName = webAppDetail.versionName;
                        appDetail.apkDownloadPath = webAppDetail.apkDownloadPath;
                        // The shared list is created lazily on the first matching update and then
                        // reused across calls.
                        if (ServiceLocator.Current.GetInstance<AppContext>().CanUpdateAppList == null)
                        {
                            ServiceLocator.Current.GetInstance<AppContext>().CanUpdateAppList = new ObservableCollection<AppDetail>();
                        }

                        // The Add is queued from a background task onto the application dispatcher
                        // and re-checks the package name there, so one package is added only once
                        // even across repeated calls. Because it is queued, adds may run after the
                        // event below is published.
                        Task.Factory.StartNew(() =>
                        {
                            System.Windows.Application.Current.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(delegate
                            {
                                if (ServiceLocator.Current.GetInstance<AppContext>().CanUpdateAppList.FirstOrDefault(s => s.packageName == appDetail.packageName) == null)
                                {
                                    ServiceLocator.Current.GetInstance<AppContext>().CanUpdateAppList.Add(appDetail);
                                }
                            }));
                        });
                    }
                }
            }
            ServiceLocator.Current.GetInstance<AppContext>().GetUpdateAppStatus = AppContext.GetDataStatus.LOADED;
            if (value)
            {
                ServiceLocator.Current.GetInstance<AppContext>().SysAppList = localAppList;
            }
            else
            {
                ServiceLocator.Current.GetInstance<AppContext>().MyAppList = localAppList;
            }

            //发布获取应用列表后的消息方法
            PhoneCommunicateEventArgs<object> message = new PhoneCommunicateEventArgs<object>();
            message.phoneMessageType = PhoneMessageType.GetPhoneAppDetail;
            // The event carries a reference to the shared list, which can be null if no update has
            // ever been found and may still grow as queued adds run.
            message.Data = ServiceLocator.Current.GetInstance<AppContext>().CanUpdateAppList;
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<PhoneCommunicateEvent>().Publish(message);
        }

        /// <summary>
        /// 批量删除应用
        /// </summary>
        /// <param name="appList">应用删除列表</param>
        public void BatchDeleteAppAsync(ObservableCollection<AppDetail> appList)
        {
            if (appList != null)
            {
                // Only items with IsChecked == true are sent. A null list does nothing.
                IList<string> packageNamelist = appList.Where(s => s.IsChecked == true).Select(s => s.packageName).ToList();
                if (packageNamelist.Count > 0)
                {
                    // The reply lists the package names actually removed. Every matching entry for
                    // each one is taken out of MyAppList, and a failed name stays.
                    ServerResult<IList<string>> result = iAppDataService.BatchDeleteAppAsync(packageNamelist);
                    if (result.data != null)
                    {
                        AppContext context = ServiceLocator.Current.GetInstance<AppContext>();
                        foreach (string packageName in result.data)
                        {
                            // The matches are copied with ToList before removal so the collection
                            // is not changed while it is being enumerated.
                            List<AppDetail> items = context.MyAppList.Where(s => s.packageName == packageName).ToList();
                            foreach (AppDetail item in items)
                            {
                                context.MyAppList.Remove(item);
                            }

                        }
                    }
                }
                else
                {
                    // An empty selection only shows a prompt; nothing is sent to the data service.
                    MessageBoxService messageBoxService = ServiceLocator.Current.GetInstance<MessageBoxService>();
                    messageBoxService.Show("请选择需要卸载的应用！", true);
                }

            }
        }

        /// <summary>
        /// 将传入的字符串以GZip演算法压缩并转为Base64字符串
        /// </summary>
        /// <param name="rawString">原始字符串</param>
        public static string GZipCompressString(string rawString)
        {
            // Null or empty input returns "" without compressing. For example, "abc" becomes 3
            // UTF-8 bytes, which are GZip-compressed and then Base64-encoded.
            if (string.IsNullOrEmpty(rawString) || rawString.Length == 0)
            {
                return "";
            }
            else
            {
                byte[] rawData = System.Text.Encoding.UTF8.GetBytes(rawString.ToString());
                byte[] zippedData = Compress(rawData);
                return (string)(Convert.ToBase64String(zippedData));
            }

        }

        /// <summary>
        /// GZip压缩
        /// </summary>
        public static byte[] Compress(byte[] rawData)
        {
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            // leaveOpen is true, so the MemoryStream stays usable after the GZip stream closes.
            // Close must run before ToArray because it writes the remaining compressed bytes and
            // the GZip trailer; reading earlier would return incomplete data.
            System.IO.Compression.GZipStream compressedzipStream = new System.IO.Compression.GZipStream(ms, System.IO.Compression.CompressionMode.Compress, true);

            //通过System.IO.Compression.GZipStream对象的Write()方法实现GZip压缩，并将压缩后的字节序列写入内存文件
            compressedzipStream.Write(rawData, 0, rawData.Length);

            //关闭对象流
            compressedzipStream.Close();

            return ms.ToArray();
        }

    }
}
