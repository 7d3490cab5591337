using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Web;
using CommonServiceLocator;
using Microsoft.Practices.Prism.Events;
using QualaRix.Common;
using QualaRix.Common.ADB;
using QualaRix.Common.Tools;
using QualaRix.Communicate;
using QualaRix.IService.Connect;
using QualaRix.IService.DefineEvents;
using QualaRix.Model.Client.DefineEventArgs;

namespace QualaRix.Service.Connect
{
    /// <summary>
    /// Connects to the phone: finds it with adb, forwards the agent's port, installs the agent
    /// app bundled with the program when the phone lacks it (or updates it when the phone's is
    /// older), starts it, reads the phone's information, and records the connection where both
    /// generations read it: the WinForms caches (DataCache), and, when the WPF program's container
    /// is set up, AppContext and its events.
    /// </summary>
    public class ConnectService : IConnectService
    {
        public void OpenUrl(string url)
        {
            Process.Start(url);
        }

        public bool CheckPhoneIn()
        {
            // adb lists each device as serial, tab, state; only "device" means ready, so
            // unauthorized or offline phones count as absent.
            return ADBManager.Devices().Contains("\tdevice");
        }

        public bool CheckPhoneOut()
        {
            bool isOut = !CheckPhoneIn();
            if (isOut)
            {
                // Only a vanished phone clears both cached flags and notifies the WPF side; a
                // phone still present changes nothing.
                QualaRix.Model.DataCache<bool>.AddCache(QualaRix.Model.DataCacheKey.IsLastPhoneConnect, false);
                RecordConnection(false);
            }
            return isOut;
        }

        public bool ConnecttingPhone()
        {
            Progress(10, "正在检测手机...", ConnectStatus.Connecting);
            if (!CheckPhoneIn())
            {
                LoggingHelper.Info("没有检测到手机");
                return Fail("没有检测到手机，请检查USB连接");
            }
            Progress(30, "正在建立连接...", ConnectStatus.Connecting);
            // The port is forwarded before Broadcast starts the agent. Broadcast output containing
            // "Error" is taken as the agent being missing.
            ADBManager.Forward();
            string started = ADBManager.Broadcast();
            if (started.Contains("Error"))
            {
                Progress(40, "正在安装手机助手...", ConnectStatus.Connecting);
                string message;
                if (!ADBManager.AnalyseInstallResult(ADBManager.InstallSNSuite(AppConfig.SuiteApkPath), out message))
                {
                    return Fail("手机助手安装失败：" + message);
                }
                // This second start is not checked; the phone-information check below fails the
                // connection if the agent still does not answer.
                ADBManager.Broadcast();
            }
            else
            {
                var version = Baseinfo.AppVersionAction();
                // A failed version query skips the update and continues with the agent already
                // installed.
                if (version.IsSuccess && version.data != null && version.data.versionCode < AppConfig.SuiteVersionCode)
                {
                    Progress(40, "正在更新手机助手...", ConnectStatus.Connecting);
                    ADBManager.UpdateSNSuite(AppConfig.SuiteApkPath);
                    ADBManager.Broadcast();
                }
            }
            Progress(60, "正在读取手机信息...", ConnectStatus.Connecting);
            var memory = Baseinfo.BaseinfoAction();
            // An answer without totalROM counts as no answer.
            if (!memory.IsSuccess || memory.data == null || string.IsNullOrEmpty(memory.data.totalROM))
            {
                return Fail("手机助手没有响应");
            }
            BaseInfo baseInfo = new BaseInfo();
            baseInfo.AboutPhone();
            baseInfo.Baseinfo();
            baseInfo.AppVersionAction();
            // State is recorded before the app refresh and the 100% report, so listeners see it
            // connected; the refresh is queued so this returns without waiting.
            RecordConnection(true);
            ThreadPool.QueueUserWorkItem(state => Factory.iAppManageService.RefreshAppDataCache());
            Progress(100, "连接成功", ConnectStatus.Success);
            LoggingHelper.Info("手机连接成功");
            return true;
        }

        /// <summary>
        /// 连接反馈：提交无法连接的手机的品牌、型号（及其 USB 设备号）
        /// </summary>
        public void FeedBackModeInfo(string brand, string model)
        {
            // Encoding keeps an & or = in brand or model from splitting the form fields.
            string postData = "brand=" + HttpUtility.UrlEncode(brand) + "&model=" + HttpUtility.UrlEncode(model);
            if (DeviceDriver.deviceCode != null)
            {
                postData += "&" + DeviceDriver.EncryptDeviceData();
            }
            try
            {
                new HttpWebClient().RequestData(QualaRix.Model.AppConfig.DeviceFeedBackUrl, postData);
            }
            catch (Exception ex)
            {
                LoggingHelper.Error("连接反馈提交失败", ex);
            }
        }

        private bool Fail(string message)
        {
            // Every failure marks the phone disconnected and ends the progress at 100 with Failure
            // and the message.
            RecordConnection(false);
            Progress(100, message, ConnectStatus.Failure);
            return false;
        }

        private static void RecordConnection(bool isConnect)
        {
            // The WinForms cache is always written. RecordConnectionForModules stays a separate,
            // non-inlined method so compiling this one never loads the module types; its errors
            // are logged and leave the connect result unchanged.
            QualaRix.Model.DataCache<bool>.AddCache(QualaRix.Model.DataCacheKey.DeviceIsConnected, isConnect);
            if (ServiceLocator.IsLocationProviderSet)
            {
                try
                {
                    RecordConnectionForModules(isConnect);
                }
                catch (Exception ex)
                {
                    LoggingHelper.Error("连接状态通知模块失败", ex);
                }
            }
        }

        private static void Progress(int progress, string message, ConnectStatus status)
        {
            // Without a container, as in the WinForms program, no progress is published.
            if (ServiceLocator.IsLocationProviderSet)
            {
                ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<ConnectProgressEvent>()
                    .Publish(new ConnectProgressEventArgs { Progress = progress, Message = message, Status = status });
            }
        }

        /// <summary>
        /// The WPF program's side of the connection: AppContext, PhoneConnectEvent, and the phone
        /// information its pages read. Kept apart so the WinForms program never loads these types.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RecordConnectionForModules(bool isConnect)
        {
            var appContext = ServiceLocator.Current.GetInstance<AppContext>();
            if (isConnect)
            {
                appContext.IsConnect = ConnectStatus.Success;
                appContext.HasConnected = true;
                var phoneInfo = ServiceLocator.Current.GetInstance<QualaRix.IService.Base.IGetPhoneInfoService>();
                // Phone information is read before PhoneConnectEvent is published, so pages
                // handling the event can use it.
                phoneInfo.GetNecessaryPhoneInfo();
                phoneInfo.GetUnNecessaryPhoneInfo();
            }
            else
            {
                appContext.Clear();
            }
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<PhoneConnectEvent>()
                .Publish(new PhoneConnectStatusEventArgs { IsConnect = isConnect });
        }
    }
}
